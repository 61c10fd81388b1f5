/*
 * Orbits this object around center on the world up axis at speed degrees per second, and does
 * nothing while center is unset.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 绕某个点旋转，主要用在战斗胜利时，英雄模型绕$td点转圈圈.
    /// </summary>
    public class RotateAround : MonoBehaviour
    {
        public Transform center;
        public int speed = 5;

        // Update is called once per frame
        void Update()
        {
            if (center == null)
            {
                return;
            }

            transform.RotateAround(center.position, Vector3.up, Time.deltaTime * speed);
        }
    }
}
