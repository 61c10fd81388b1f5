using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Set on each character prefab: the bones a weapon hangs on while sheathed (on the body)
    /// and while held (in the hands).
    /// </summary>
    public class WeaponHangInfo : MonoBehaviour
    {
        public Transform LeftHangPoint;
        public Transform RightHangPoint;
        public Transform LeftHoldPoint;
        public Transform RightHoldPoint;
    }
}
