// Stand-in for NGUI's UISprite, UIAtlas and UISpriteData (stubs/NGUI): a sprite holds its atlas
// and sprite name, an atlas its list of sprite rectangles and its material; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[field: SerializeField]
	public UIAtlas atlas { get; set; }
	[field: SerializeField]
	public string spriteName { get; set; }

	public UISpriteData GetAtlasSprite()
	{
		return atlas != null ? atlas.GetSprite(spriteName) : null;
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (sp == null) return;
		width = sp.width;
		height = sp.height;
	}
}

public class UIAtlas : MonoBehaviour
{
	[field: SerializeField]
	public List<UISpriteData> spriteList { get; set; } = new List<UISpriteData>();
	[field: SerializeField]
	public Material spriteMaterial { get; set; }

	public Texture texture
	{
		get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; }
	}

	internal UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData sp in spriteList)
		{
			if (sp != null && sp.name == name) return sp;
		}
		return null;
	}
}

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width, height;

	public void SetRect(int x, int y, int width, int height)
	{
		this.width = width;
		this.height = height;
	}

	public void SetBorder(int left, int bottom, int right, int top)
	{
	}
}
