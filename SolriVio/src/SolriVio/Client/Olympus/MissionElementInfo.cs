/*
 * Plain data holder pairing a mission element object with arrow rotation, arrow scale and a
 * relative offset.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class MissionElementInfo
    {
        public GameObject MissionElement;
        public Vector3 ArrowRotate;
        public Vector3 ArrowScale;
        public Vector2 RelativeOffest;
    }
}
