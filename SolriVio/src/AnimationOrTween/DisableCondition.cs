/*
 * Values -1, 0 and 1 match Direction's Reverse, Toggle and Forward.
 */
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward,
	}
}
