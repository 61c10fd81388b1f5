// Stand-in for NGUI's UITexture (stubs/NGUI): holds its texture and material; nothing is drawn.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null) return;
		width = tex.width;
		height = tex.height;
	}
}
