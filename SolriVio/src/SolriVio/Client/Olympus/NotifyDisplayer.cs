/*
 * Shows a text message with its background and a restarted alpha tween, then clears the message
 * after a fixed period. DisplayTextNotify records the start time. Each frame, Update compares the
 * elapsed wall-clock time with displayPeriod and clears the label and hides the background once
 * that period has passed.
 */
using System;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class NotifyDisplayer : MonoBehaviour
    {
        private UILabel labelMsg;
        private GameObject goBackground;
        private TweenAllChildrenAlpha tweenAlpha;

        private DateTime displayedTime;

        [SerializeField]
        private float displayPeriod = 2f;

        private bool isDisplaying;

        private void Awake()
        {
            // Needs a GameObjectRef with "Label" and "Background" entries and a
            // TweenAllChildrenAlpha on the same object.
            GameObjectRef refMine = GetComponent<GameObjectRef>();
            labelMsg = refMine["Label"].GetComponent<UILabel>();
            goBackground = refMine["Background"];
            tweenAlpha = GetComponent<TweenAllChildrenAlpha>();
        }

        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
            if (!isDisplaying) return;

            // Uses DateTime.Now, so the period is not affected by Time.timeScale.
            double idleTime = (DateTime.Now - displayedTime).TotalSeconds;
            if (idleTime < displayPeriod) return;

            labelMsg.text = string.Empty;
            goBackground.SetActive(false);

            isDisplaying = false;
        }

        public void DisplayTextNotify(string message)
        {
            labelMsg.text = message;
            goBackground.SetActive(true);
            tweenAlpha.ResetToBeginning();
            tweenAlpha.enabled = true;

            isDisplaying = true;
            // A new message restarts the full period, e.g. two calls one second apart keep the
            // message shown until two seconds after the second call.
            displayedTime = DateTime.Now;
        }
    }
}
