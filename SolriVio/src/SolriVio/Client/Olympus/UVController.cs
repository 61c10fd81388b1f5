/*
 * Plays a sprite-sheet animation by moving the material's texture offset. The renderer stays
 * hidden until delay seconds pass, then shows frames at framesPerSecond for playTime passes over
 * the sheet, then hides again.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class UVController : MonoBehaviour
    {
        private float elapseTime;
        private int totalFramesCount;

        public int uvAnimationTileX = 24;
        public int uvAnimationTileY = 1;
        public int framesPerSecond = 10;
        public float delay = 0;
        public int playTime = 1;

        void Start()
        {
            renderer.enabled = false;
            totalFramesCount = uvAnimationTileX * uvAnimationTileY;
        }

        void Update()
        {
            elapseTime += Time.deltaTime;

            if (elapseTime < delay)
                return;
            
            renderer.enabled = true;

            int frame = (int)((elapseTime - delay) * framesPerSecond);
		
		    
		    // With the defaults (24 frames at 10 per second, one pass), it hides 2.4 seconds after
		    // the delay.
		    if(frame >= totalFramesCount * playTime)
		    {
			    renderer.enabled = false;
                return;
		    }
            
		    frame = frame % (uvAnimationTileX * uvAnimationTileY);

		    Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

            int u = frame % uvAnimationTileX;
            int v = frame / uvAnimationTileX;

            // Rows count from the top of the texture: on a 4 by 2 sheet, frame 5 gives u 1, v 1
            // and offset (0.25, 0).
            Vector2 offset = new Vector2(u * size.x, (float)(1.0 - size.y - v * size.y));
		    
		    renderer.material.SetTextureOffset("_MainTex", offset);
		    renderer.material.SetTextureScale ("_MainTex", size);
        }
    }
}
