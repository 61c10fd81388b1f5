using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// The GUI's one tooltip (on the "Tooltip" object of the GUI root). ShowText shows the text in
    /// the tooltip's label, placed at the anchor widget when one is given, else at the widget
    /// that sent it; an empty text hides the tooltip.
    /// </summary>
    public class UITooltipEx : MonoBehaviour
    {
        private static UITooltipEx instance;

        private UILabel label;
        private GameObject content;

        void Awake()
        {
            instance = this;
            label = GetComponentInChildren<UILabel>();
            content = transform.childCount > 0 ? transform.GetChild(0).gameObject : label.gameObject;
            content.SetActive(false);
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public static void ShowText(string text, GameObject sender = null, GameObject anchor = null)
        {
            if (instance == null)
            {
                return;
            }
            instance.show(text, anchor ?? sender);
        }

        private void show(string text, GameObject target)
        {
            if (string.IsNullOrEmpty(text))
            {
                content.SetActive(false);
                return;
            }
            label.text = text;
            if (target != null)
            {
                content.transform.position = target.transform.position;
            }
            content.SetActive(true);
        }
    }
}
