using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Set on a GUI panel prefab: where the camera moves when the panel opens, as angles and a
    /// distance from the focused target plus world offsets, and how long (seconds) the move takes.
    /// </summary>
    public class GUIAnimationCameraConfig : MonoBehaviour
    {
        public float pitchAngle;
        public float yawAngle;
        public float distance;
        public float leftRightOffset;
        public float upDownOffset;
        public float frontBackOffset;
        public float duation;
    }
}
