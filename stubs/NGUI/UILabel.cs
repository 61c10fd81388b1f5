// Stand-in for NGUI's UILabel (stubs/NGUI): holds its text and style. The printed size is measured
// without a font: half the font size for each ASCII character, the full size for others, one
// font size for each line, colour codes such as [ff0000] and [-] left out.
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Outline,
	}

	static readonly Regex Markup = new Regex(@"\[(?:[0-9a-fA-F]{6}|-)\]");

	[SerializeField]
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	[field: SerializeField]
	public int fontSize { get; set; } = 16;
	[field: SerializeField]
	public Effect effectStyle { get; set; }
	[field: SerializeField]
	public Color effectColor { get; set; } = Color.black;
	[field: SerializeField]
	public Color gradientTop { get; set; } = Color.white;
	[field: SerializeField]
	public Color gradientBottom { get; set; } = new Color(0.7f, 0.7f, 0.7f);
	[field: SerializeField]
	public Font trueTypeFont { get; set; }

	public Vector2 printedSize
	{
		get
		{
			if (mText.Length == 0) return new Vector2(0f, 0f);
			string[] lines = Markup.Replace(mText, "").Split('\n');
			float widest = 0f;
			foreach (string line in lines)
			{
				float w = 0f;
				foreach (char ch in line) w += ch < 128 ? fontSize * 0.5f : fontSize;
				widest = Mathf.Max(widest, w);
			}
			return new Vector2(widest, lines.Length * fontSize);
		}
	}

	/// <summary>
	/// As NGUI's label (resizing freely): whole units, and the widget takes its printed size.
	/// </summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Vector2 size = printedSize;
		width = Mathf.RoundToInt(size.x);
		height = Mathf.RoundToInt(size.y);
	}
}
