/*
 * Extension methods copy the text and outline colours between UILabels, or the from/to values
 * between TweenColors, and do nothing unless the source's runtime type is exactly that type, so
 * subclasses are skipped.
 */
using UnityEngine;

public static class ComponentExtension
{
	public static void CopyFrom<T>(this UILabel comp, T other)
	{
		if (other.GetType() != typeof(UILabel)) { return; }
		comp.color = (other as UILabel).color;
		comp.effectColor = (other as UILabel).effectColor;
	}
	
	public static void CopyFrom<T>(this TweenColor comp, T other)
	{
		if (other.GetType() != typeof(TweenColor)) { return; }
		comp.from = (other as TweenColor).from;
		comp.to = (other as TweenColor).to;
	}
}
