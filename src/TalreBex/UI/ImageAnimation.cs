/*
 * Plays a frame-by-frame sprite animation on the Image of the same GameObject with a DOTween
 * sequence that sets each sprite and then waits FrameTime. With Auto set, enabling starts an
 * endlessly looping sequence, after StartDelay if that is non-zero, and disabling or destroying
 * kills it. When the sequence completes or is killed, the Image shows the first sprite again and
 * is hidden if HideOnEnd is set.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI
{
    public class ImageAnimation : MonoBehaviour
    {
        public List<UnityEngine.Sprite> Sprites;

        /// <summary>
        /// смена кадров происходит с задержкой
        /// </summary>
        public float FrameTime = 0.5f;

        public bool Auto;
        public bool HideOnEnd;


        /// <summary>
        /// задержка между циклами
        /// </summary>
        public float LoopDelay;

        /// <summary>
        /// задержка первого запуска, при OnEnable 
        /// </summary>
        public float StartDelay;

        private Tween tween;
        private Image image;
        private Coroutine startDelayCoroutine;

        [UsedImplicitly]
        private void Awake()
        {
            // Every playback method uses this cached Image.
            image = GetComponent<Image>();
        }

        [UsedImplicitly]
        void OnEnable()
        {
            if (Auto)
            {
                // Killing the previous sequence first keeps two sequences from both setting the
                // sprite.
                if (tween != null)
                {
                    tween.Kill();
                    tween = null;
                }
                // Only an exact zero plays at once; any other value waits in the coroutine.
                if (StartDelay == 0)
                    tween = PlayAnimation(FrameTime, -1, LoopType.Restart, HideOnEnd);
                else
                {
                    PlayWithStartDelay();
                }
            }
        }

        void OnDisable()
        {
            if (Auto && tween != null)
            {
                tween.Kill();
                tween = null;
            }
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            OnDisable();
        }
        
        public void PlayWithStartDelay()
        {
            startDelayCoroutine = StartCoroutine(PlayWithStartDelayCoroutine());
        }
        
        IEnumerator PlayWithStartDelayCoroutine()
        {
            // The Image stays hidden during the delay; the sequence's first callback shows it
            // again.
            image.enabled = false;
            yield return new WaitForSeconds(StartDelay);
            image.enabled = true;
            tween = PlayAnimation(FrameTime, -1, LoopType.Restart, HideOnEnd);
        }

        public void Stop()
        {
            if (startDelayCoroutine != null)
            {
                StopCoroutine(startDelayCoroutine);
                startDelayCoroutine = null;
            }
            if (tween != null)
            {
                tween.Kill();
                tween = null;
            }
        }

        public float TotalLength()
        {
            // For example, 4 sprites at 0.5 s give 2 s; LoopDelay is not counted.
            return FrameTime*Sprites.Count;
        }

        public Tween PlayAnimation(float frameTime, int loopCount = -1, LoopType loopType = LoopType.Restart,
            bool hideOnEnd = true)
        {
            // These are stored back into the fields because CompleteOrKill reads HideOnEnd.
            FrameTime = frameTime;
            HideOnEnd = hideOnEnd;
            var sequence = DOTween.Sequence();
            sequence.AppendCallback(() =>  { image.enabled = true; });
            for (var i = 0; i < Sprites.Count; i++)
            {
                // Copying to a local gives each callback its own sprite; capturing i would read it
                // after the loop has ended.
                var curSprite = Sprites[i];
                sequence.AppendCallback(() => { image.sprite = curSprite; });
                sequence.AppendInterval(FrameTime);
            }
            if (LoopDelay != 0)
            {
                sequence.AppendInterval(LoopDelay);
            }
            // With -1 the loop never ends, so only OnKill resets the Image.
            sequence.SetLoops(loopCount);
            sequence.OnComplete(CompleteOrKill);
            sequence.OnKill(CompleteOrKill);
            return sequence;
        }

        public void CompleteOrKill()
        {
            if (HideOnEnd)
            {
                image.enabled = false;
            }
            // At least one sprite is needed here.
            image.sprite = Sprites[0];
        }
    }
}
