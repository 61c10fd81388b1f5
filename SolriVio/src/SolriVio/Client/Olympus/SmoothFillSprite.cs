using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Drives the fillAmount of the UISprite beside it. A value may count whole layers, e.g. 2.4
    /// is the third bar 40% full: the sprite shows the fraction, and a whole number above 0 shows
    /// full. With smoothing the shown value moves toward the set one at speed units per second,
    /// otherwise it jumps there.
    /// </summary>
    public class SmoothFillSprite : MonoBehaviour
    {
        public float speed = 1f;
        private float currentValue;
        private float targetValue;

        public bool SmoothFill { get; set; }

        public float GetCurrentValue()
        {
            return currentValue;
        }

        public void SetValue(float value)
        {
            SetValue(value, SmoothFill);
        }

        public void SetValue(float value, bool smooth)
        {
            targetValue = value;
            if (!smooth)
            {
                currentValue = value;
                redraw();
            }
        }

        void Update()
        {
            if (currentValue == targetValue)
                return;
            float step = speed * Time.deltaTime;
            currentValue += Mathf.Clamp(targetValue - currentValue, -step, step);
            redraw();
        }

        private void redraw()
        {
            float fraction = currentValue - Mathf.Floor(currentValue);
            GetComponent<UISprite>().fillAmount = (fraction == 0 && currentValue > 0) ? 1 : fraction;
        }
    }
}
