/*
 * Data-only component: battlefield center, width, height and camera placement.
 */
using UnityEngine;

public class BattlefieldInfo : MonoBehaviour
{
    public Vector3 Center;
    public float Width;
    public float Height;

    public Vector3 CameraPosition;
    public Vector3 CameraRotation;
}
