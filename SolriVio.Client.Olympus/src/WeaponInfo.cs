using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Which hand holds a weapon; a both-hand weapon is shown once in each hand.
    /// </summary>
    public enum WeaponHoldType
    {
        LeftHand,
        RightHand,
        BothHand
    }

    /// <summary>
    /// Set on each weapon prefab: the hand that holds it.
    /// </summary>
    public class WeaponInfo : MonoBehaviour
    {
        public WeaponHoldType WeaponHoldType;
    }
}
