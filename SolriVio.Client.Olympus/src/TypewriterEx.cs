using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Reveals the text of the UILabel on the same object a character at a time. The caller sets
    /// the label's text and then calls ResetToBeginning; Finish shows the rest at once.
    /// </summary>
    public class TypewriterEx : MonoBehaviour
    {
        public int charsPerSecond = 20;

        private UILabel label;
        private string fullText = string.Empty;
        private int shownChars;
        private float nextCharTime;
        private bool isFinished = true;

        void Awake()
        {
            label = GetComponent<UILabel>();
        }

        public void ResetToBeginning()
        {
            fullText = label.text ?? string.Empty;
            shownChars = 0;
            label.text = string.Empty;
            nextCharTime = Time.time;
            isFinished = fullText.Length == 0;
        }

        public void Finish()
        {
            shownChars = fullText.Length;
            label.text = fullText;
            isFinished = true;
        }

        public bool getIsFinished()
        {
            return isFinished;
        }

        void Update()
        {
            while (!isFinished && Time.time >= nextCharTime)
            {
                shownChars++;
                label.text = fullText.Substring(0, shownChars);
                nextCharTime += 1f / Mathf.Max(1, charsPerSecond);
                isFinished = shownChars >= fullText.Length;
            }
        }
    }
}
