/*
 * Scales the child splash texture to cover the whole screen while keeping its aspect ratio, so one
 * axis may run past the screen edge.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SplashDisplayer : MonoBehaviour
    {
        void Start()
        {

            var splashTexture = GetComponentInChildren<UITexture>();
            var scX = (float)Screen.width / splashTexture.width;
            var scY = (float)Screen.height / splashTexture.height;

            // The larger ratio wins so both sides cover the screen; e.g. 1000x500 on 1920x1080
            // gives scX 1.92, scY 2.16, so height 1080, width 2160.
            if (scX > scY)
            {
                splashTexture.width = Screen.width;
                splashTexture.height = (int)(splashTexture.height * scX);
            }
            else
            {
                splashTexture.height = Screen.height;
                splashTexture.width = (int)(splashTexture.width * scY);
            }
        }

        void Update()
        {

        }
    }
}
