// Stand-in for NGUI's TypewriterEffect (stubs/NGUI): shows the text of the UILabel on its object a
// few characters at a time, charsPerSecond of them each second, until the whole text is shown.
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;

	UILabel mLabel;
	string mFullText;
	float mShown;

	/// <summary>
	/// Starts typing the label's text again from its first character.
	/// </summary>
	public void ResetToBeginning()
	{
		Finish();
		mLabel = GetComponent<UILabel>();
		if (mLabel == null) return;
		mFullText = mLabel.text;
		mShown = 0f;
		mLabel.text = "";
		enabled = true;
	}

	/// <summary>
	/// Shows the whole text at once.
	/// </summary>
	public void Finish()
	{
		if (mLabel != null && mFullText != null) mLabel.text = mFullText;
		mFullText = null;
	}

	void OnEnable()
	{
		if (mFullText == null) ResetToBeginning();
	}

	void Update()
	{
		if (mLabel == null || mFullText == null) return;
		mShown += charsPerSecond * Time.deltaTime;
		int count = (int)Mathf.Min(mShown, mFullText.Length);
		mLabel.text = mFullText.Substring(0, count);
		if (count >= mFullText.Length) mFullText = null;
	}
}
