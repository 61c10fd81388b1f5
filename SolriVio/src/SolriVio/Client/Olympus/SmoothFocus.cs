/*
 * Blends this object's position and rotation from a source pose to a destination pose over a
 * duration, then calls an optional callback. FocusTarget starts the blend. UnfocusTarget swaps the
 * stored poses to blend back, reusing the last duration. Both apply the first step immediately by
 * calling Update. The Directly variants use a near-zero duration, so that first step lands on the
 * end pose.
 */
using System;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// camera镜头聚焦
    /// </summary>
    public class SmoothFocus : MonoBehaviour {
        //摄像机的原始位置,次处平滑拍摄的目标位置
        private Vector3 srcPosition;
        private Quaternion srcRotation;

        //摄像机的目标位置
        private Vector3 dstPosition;
        private Quaternion dstRotation;
        private float focusDuration;
        private float elapseTime;
        private bool inFocus;

        //完成时的回调函数
        private Action onFinished;

        //替换平滑拍摄的 拍摄目标点和拍摄点
        public void FocusTarget(Vector3 srcPosition, Quaternion srcRotation, Vector3 dstPosition, Quaternion dstRotation, float duration, Action todo)
        {
            this.srcPosition = srcPosition;
            this.srcRotation = srcRotation;
            this.dstPosition = dstPosition;
            this.dstRotation = dstRotation;
            focusDuration = duration;
            elapseTime = 0;
            inFocus = true;

            onFinished = todo;

            // Calling Update here advances the elapsed time by the current deltaTime, so the first
            // pose is already past the source.
            Update();
        }

        //直接替换目标点的平滑拍摄
        public void FocusDirectly(Vector3 srcPosition, Quaternion srcRotation, Vector3 dstPosition, Quaternion dstRotation)
        {
            FocusTarget(srcPosition, srcRotation, dstPosition, dstRotation, 0.0000000001f, null);
        }

        //替换目标点的平滑拍摄
        public void UnfocusTarget(Action todo)
        {
            Vector3 tempPosition;
            Quaternion tempRotation;
            tempPosition = srcPosition;
            tempRotation = srcRotation;
            srcPosition = dstPosition;
            srcRotation = dstRotation;
            dstPosition = tempPosition;
            dstRotation = tempRotation;
            elapseTime = 0;
            inFocus = true;

            onFinished = todo;

            Update();
        }

        //镜头直接瞬间聚焦
        public void UnfocusDirectly()
        {
            // Set before UnfocusTarget, because that method keeps whatever duration is stored.
            focusDuration = 0.0000000001f;
            UnfocusTarget(null);
        }

        //聚焦拍摄每针计算
        void Update()
        {
            if (!inFocus)
            {
                return;
            }

            elapseTime += Time.deltaTime;
            // Clamped to 1. For example, 0.25 s elapsed of a 1 s focus puts the pose a quarter of
            // the way along.
            float fraction = System.Math.Min(1, elapseTime / focusDuration);
            gameObject.transform.position = Vector3.Lerp(srcPosition, dstPosition, fraction);
            gameObject.transform.rotation = Quaternion.Slerp(srcRotation, dstRotation, fraction);

            if (fraction >= 1)
            {
                // inFocus is cleared before onFinished runs, so a new Focus call made inside it
                // keeps running.
                inFocus = false;
                if (onFinished != null)
                {
                    onFinished();
                }
            }
        }
    }
}
