/*
 * Shows frames per second, recomputed about four times a second.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI
{
    public class FpsCounter : DevelopmentOnlyObject {

        public Text TextField;

        private const float UpdateRate = 4.0f;  // 4 updates per sec.

        private int frameCount = 0;
        private float dt = 0.0f;
        private float fps = 0.0f;    

        [UsedImplicitly]
        void Update()
        {
            ++frameCount;
            dt += Time.deltaTime;
            if (dt > 1.0/UpdateRate)
            {
                fps = frameCount / dt;
                TextField.text = string.Format("{0}", (int)fps);
                frameCount = 0;
                // Subtracting the interval keeps the overshoot: 16 frames in 0.26 s shows 61 and
                // carries 0.01 s into the next window.
                dt -= 1.0f / UpdateRate;
            }
        }
    }
}
