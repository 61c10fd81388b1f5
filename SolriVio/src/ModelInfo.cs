/*
 * Holds a model's radius, melee flag and dodge offsets as plain data.
 */
using UnityEngine;

public class ModelInfo : MonoBehaviour {
    public float Radius;
    public bool IsMeleeHero;
    public float DodgeOffsetX = 1.0f;
    public float DodgeOffsetY = -1.0f;
}
