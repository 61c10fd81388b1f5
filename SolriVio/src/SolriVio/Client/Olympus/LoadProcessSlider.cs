/*
 * Animates a child UISlider toward targetSliderValue at speed units per second and runs a one-shot
 * callback once the bar reaches 1.
 */
using UnityEngine;
using System;

namespace SolriVio.Client.Olympus
{
    public class LoadProcessSlider : MonoBehaviour
    {
        public float speed = 1;

        [HideInInspector]
        public float targetSliderValue = 0;

        private UISlider slider;
        private Action finishedCallback;

        void Awake()
        {
            slider = base.gameObject.GetComponentInChildren<UISlider>();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

            // Rises by speed per second, capped at the target; a target below the current value
            // snaps the bar down to it. E.g. speed 1 takes 0.5 seconds to go from 0.5 to 1.
            float temp = slider.value + Time.deltaTime * speed;
            slider.value = Mathf.Min(targetSliderValue, temp);


            if (slider.value >= 1)
            {
                if (finishedCallback != null)
                {
                    finishedCallback();
                }
                finishedCallback = null;
            }
        }

        public void ResetSlider() 
        {
            slider.value = 0;
            finishedCallback = null;
        }

        /// <summary>
        /// A pending action is kept and later ones are ignored until it runs or ResetSlider clears
        /// it.
        /// </summary>
        public void PerformWhenFinished(Action action)
        {
            if (finishedCallback != null)
            {
                return;
            }
            finishedCallback = action;
        }
    }
}
