using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Drives the value of the UIProgressBar (or UISlider) beside it; with NeedSmooth the bar moves
    /// toward the set value at speed per second, otherwise it jumps there.
    /// </summary>
    public class SmoothProgressBar : MonoBehaviour
    {
        public float speed = 1f;
        private float targetValue;

        public bool NeedSmooth { get; set; }

        public void SetValue(float value)
        {
            targetValue = value;
            if (!NeedSmooth)
                GetComponent<UIProgressBar>().value = value;
        }

        void Update()
        {
            var bar = GetComponent<UIProgressBar>();
            float step = speed * Time.deltaTime;
            if (bar.value != targetValue)
                bar.value += Mathf.Clamp(targetValue - bar.value, -step, step);
        }
    }
}
