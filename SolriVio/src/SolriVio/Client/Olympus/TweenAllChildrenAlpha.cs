using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Fades every widget under the object (the object's own included) from one alpha to another.
    /// </summary>
    public class TweenAllChildrenAlpha : UITweener
    {
        public float from = 1f;
        public float to = 1f;

        protected override void OnUpdate(float factor, bool isFinished)
        {
            float alpha = Mathf.Lerp(from, to, factor);
            foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
                widget.alpha = alpha;
        }
    }
}
