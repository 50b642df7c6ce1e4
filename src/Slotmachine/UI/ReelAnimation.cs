/*
 * Animates a lit frame around one reel: a Frame image, a Glow image and a ring of dot images whose
 * alpha switches between 0 and 1. Each entry point activates the object and starts one looping
 * coroutine. PlaySequence1 blinks all dots, AnticipationModeSequence runs a lit tail around the
 * ring, and TurnOnAndPlay cycles frames. Each frame is a list of dot indices turned into a
 * 32-entry on/off mask. TurnOff stops every coroutine and darkens and hides everything; ShowFrame,
 * TurnOnAndPlay and OnDestroy go through it. The index lists assume 32 dots numbered around the
 * ring in the order SetDotPositions lays them out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Slotmachine.UI
{
    public class ReelAnimation : MonoBehaviour
    {
        public Image[] Dots;
        public GameObject DotsHolder;
        public Image Frame;
        public Image Glow;
        public float width;
        public float height;
        /// <summary>
        /// White tints with alpha 0 and 1, so switching between them hides or shows a dot's sprite
        /// without changing its colours.
        /// </summary>
        Color inactiveAplha = new Color(1, 1, 1, 0);
        Color activeAlpha = new Color(1, 1, 1, 1);
        /// <summary>
        /// Masks cycled by Loop, one 32-entry array per frame. TurnOnAndPlay replaces them and
        /// AddFramesToCurrentSequence appends to them.
        /// </summary>
        private List<bool[]> currentSequence = new List<bool[]>();
        /// <summary>
        /// Four frames, each lighting every fourth dot, offset by one, so stepping a1f1 to a1f4
        /// moves the pattern one dot at a time.
        /// </summary>
        List<int> a1f1 = new List<int> { 0, 4, 8, 12, 16, 20, 24, 28 };
        List<int> a1f2 = new List<int> { 1, 5, 9, 13, 17, 21, 25, 29 };
        List<int> a1f3 = new List<int> { 2, 6, 10, 14, 18, 22, 26, 30 };
        List<int> a1f4 = new List<int> { 3, 7, 11, 15, 19, 23, 27, 31 };
        /// <summary>
        /// Numbered out of order, with f12 and f11 the smallest leading frames and f13 to f15
        /// shrinking to the empty a2f15.
        /// </summary>
        List<int> a2f12 = new List<int> { 31, 15 };
        List<int> a2f11 = new List<int> { 1, 31, 15, 16 };
        List<int> a2f1 = new List<int> { 0, 1, 31, 15, 16, 17 };
        List<int> a2f2 = new List<int> { 0, 1, 2, 31, 30, 14, 15, 16, 17, 18 };
        List<int> a2f3 = new List<int> { 0, 1, 2, 3, 29, 31, 30, 13, 14, 15, 16, 17, 18, 19 };
        List<int> a2f4 = new List<int> { 3, 2, 1, 31, 30, 29, 13, 14, 15, 17, 18, 19 };
        List<int> a2f5 = new List<int> { 4, 3, 2, 30, 29, 28, 12, 13, 14, 18, 19, 20 };
        List<int> a2f6 = new List<int> { 5, 4, 3, 29, 28, 27, 11, 12, 13, 19, 20, 21 };
        List<int> a2f7 = new List<int> { 6, 5, 4, 28, 27, 26, 10, 11, 12, 20, 21, 22 };
        List<int> a2f8 = new List<int> { 7, 6, 5, 25, 26, 27, 9, 10, 11, 21, 22, 23 };
        List<int> a2f9 = new List<int> { 6, 7, 8, 9, 10, 22, 23, 24, 25, 26 };
        List<int> a2f10 = new List<int> { 7, 8, 9, 23, 24, 25 };
        List<int> a2f13 = new List<int> { 8, 9, 23, 24 };
        List<int> a2f14 = new List<int> { 9, 23 };
        List<int> a2f15 = new List<int> { };
        /// <summary>
        /// Odd and even dots; alternating the two frames gives a two-step blink.
        /// </summary>
        List<int> a3f1 = new List<int> { 1, 3, 5, 7, 9, 11, 13, 15, 17, 19, 21, 23, 25, 27, 29, 31 };
        List<int> a3f2 = new List<int> { 0, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30 };
        /// <summary>
        /// A five-dot window advancing two dots per frame. a5f13 and a5f14 wrap from 31 back to 0,
        /// and a5f16 leads back into a5f1.
        /// </summary>
        List<int> a5f1 = new List<int> { 4, 5, 6, 7, 8 };
        List<int> a5f2 = new List<int> { 6, 7, 8, 9, 10 };
        List<int> a5f3 = new List<int> { 8, 9, 10, 11, 12 };
        List<int> a5f4 = new List<int> { 10, 11, 12, 13, 14 };
        List<int> a5f5 = new List<int> { 12, 13, 14, 15, 16 };
        List<int> a5f6 = new List<int> { 14, 15, 16, 17, 18 };
        List<int> a5f7 = new List<int> { 16, 17, 18, 19, 20 };
        List<int> a5f8 = new List<int> { 18, 19, 20, 21, 22 };
        List<int> a5f9 = new List<int> { 20, 21, 22, 23, 24 };
        List<int> a5f10 = new List<int> { 22, 23, 24, 25, 26 };
        List<int> a5f11 = new List<int> { 24, 25, 26, 27, 28 };
        List<int> a5f12 = new List<int> { 26, 27, 28, 29, 30 };
        List<int> a5f13 = new List<int> { 28, 29, 30, 31, 0 };
        List<int> a5f14 = new List<int> { 30, 31, 0, 1, 2 };
        List<int> a5f15 = new List<int> { 0, 1, 2, 3, 4 };
        List<int> a5f16 = new List<int> { 2, 3, 4, 5, 6 };
        /// <summary>
        /// a6f6, a6f7 and a6f8 repeat a6f4, a6f3 and a6f2, so looping a6f1 to a6f8 plays the
        /// pattern out and back.
        /// </summary>
        List<int> a6f1 = new List<int> { 5, 11 };
        List<int> a6f2 = new List<int> { 4, 3, 2, 12, 13, 14 };
        List<int> a6f3 = new List<int> { 1, 0, 31, 15, 16, 17 };
        List<int> a6f4 = new List<int> { 30, 29, 28, 18, 19, 20 };
        List<int> a6f5 = new List<int> { 27, 21 };
        List<int> a6f6 = new List<int> { 30, 29, 28, 18, 19, 20 };
        List<int> a6f7 = new List<int> { 1, 0, 31, 15, 16, 17 };
        List<int> a6f8 = new List<int> { 4, 3, 2, 12, 13, 14 };
        /// <summary>
        /// Every dot index, even ones first, then odd ones.
        /// </summary>
        List<int> allState = new List<int> {
            0, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24, 26, 28, 30,
            1, 3, 5, 7, 9, 11, 13, 15, 17, 19, 21, 23, 25, 27, 29, 31 };

        public void OnDestroy()
        {
            TurnOff();
        }

        /// <summary>
        /// Restarting through TurnOff stops running coroutines and darkens the dots. DotsHolder is
        /// not enabled here, so after TurnOff only the frame and glow show.
        /// </summary>
        public void ShowFrame()
        {
            if (gameObject.activeSelf)
            {
                TurnOff();
            }

            gameObject.SetActive(true);
            Glow.gameObject.SetActive(true);
        }

        public void TurnOff()
        {
            // Ends any looping animation; the dots are also made transparent because
            // AnticipationSequence builds on whatever dots are already lit.
            StopAllCoroutines();
            gameObject.SetActive(false);
            DotsHolder.SetActive(false);
            InactivateAllLights();
        }

        public void TurnOn()
        {
            gameObject.SetActive(true);
            DotsHolder.SetActive(true);
            Glow.gameObject.SetActive(true);
            ActivateAllLights();
        }

        /// <summary>
        /// Does nothing if the frame or dot sprite is null; the glow sprite is assigned even when
        /// it is null.
        /// </summary>
        public void SetTargetGraphics(Sprite frameSprite, Sprite dotSprite, Sprite glowSprite)
        {
            if (frameSprite == null || dotSprite == null)
                return;

            foreach (Image dot in Dots)
            {
                dot.sprite = dotSprite;
            }

            Frame.sprite = frameSprite;
            Glow.sprite = glowSprite;
        }

        public void PlaySequence(int sequenceNumber)
        {
            // Only case 1 starts a coroutine; the other values leave the object's state unchanged.
            switch (sequenceNumber)
            {
                case 1:
                    PlaySequence1();
                    break;
                case 2:
                    PlaySequence2();
                    break;
                case 3:
                    PlaySequence3();
                    break;
                case 4:
                    PlaySequence4();
                    break;
                default:
                    break;
            }
        }

        public void PlaySequence1()
        {
            gameObject.SetActive(true);
            DotsHolder.SetActive(true);
            Glow.gameObject.SetActive(true);
            // Blinks all dots every 0.2 s until TurnOff or deactivation.
            StartCoroutine(BigWinSequence(0.2f));
        }

        public void PlaySequence2()
        {
        }

        public void PlaySequence3()
        {
        }

        public void PlaySequence4()
        {
        }

        public void AnticipationModeSequence()
        {
            gameObject.SetActive(true);
            DotsHolder.SetActive(true);
            Glow.gameObject.SetActive(true);
            // At 0.015 s per step, one lap of 32 dots takes 0.48 s.
            StartCoroutine(AnticipationSequence(0.015f));
        }

        void ActivateAllLights()
        {
            for (int i = 0; i < Dots.Length; i++)
            {
                Dots[i].color = activeAlpha;
            }
        }

        void InactivateAllLights()
        {
            for (int i = 0; i < Dots.Length; i++)
            {
                Dots[i].color = inactiveAplha;
            }
        }

        /// <summary>
        /// Restarts through TurnOff if already active, then converts the index lists into masks and
        /// loops them every timeBetweenFrames seconds; withGlow only controls the glow image.
        /// </summary>
        private void TurnOnAndPlay(List<List<int>> animation, float timeBetweenFrames = 0.05f, bool withGlow = true)
        {

            if (gameObject.activeSelf)
            {
                TurnOff();
            }
            Glow.gameObject.SetActive(withGlow);
            gameObject.SetActive(true);
            DotsHolder.SetActive(true);
            currentSequence = NewSequenceWithFrames(animation);
            StartCoroutine(Loop(timeBetweenFrames));
        }

        /// <summary>
        /// Lights dot counter % n and, from step 9 on, darkens the dot nine steps behind, so nine
        /// dots stay lit and travel around the ring. At counter 9, dot 9 turns on and dot 0 turns
        /// off, leaving dots 1 to 9 lit.
        /// </summary>
        IEnumerator AnticipationSequence(float stepTime)
        {
            int counter = 0;
            var pointCount = Dots.Length;
            while (true)
            {
                int pointIdex = counter % pointCount;
                Dots[pointIdex].color = activeAlpha;
                if (counter > 8)
                {
                    int tmp = (counter - 9) % pointCount;
                    Dots[tmp].color = inactiveAplha;
                }

                yield return new WaitForSeconds(stepTime);
                counter++;
            }
        }

        IEnumerator BigWinSequence(float stepTime)
        {
            // Runs until stopped; one on/off cycle takes twice stepTime.
            while (true)
            {
                ActivateAllLights();
                yield return new WaitForSeconds(stepTime);
                InactivateAllLights();
                yield return new WaitForSeconds(stepTime);
            }
        }

        /// <summary>
        /// The counter advances before drawing, so with three frames the order is 1, 2, 0, 1, 2 and
        /// so on, and a single frame stays at 0. The coroutine ends by itself once the object is
        /// deactivated.
        /// </summary>
        IEnumerator Loop(float time)
        {
            int counter = 0;
            if (!gameObject.activeSelf)
                yield break;
            while (gameObject.activeSelf)
            {
                if (counter < currentSequence.Count - 1)
                {
                    counter++;
                }
                else
                {
                    counter = 0;
                }
                SetDotsState(currentSequence[counter]);
                yield return new WaitForSeconds(time);
            }
        }

        private List<bool[]> NewSequenceWithFrames(List<List<int>> framesList)
        {
            List<bool[]> tempSequence = new List<bool[]>();
            foreach (var frame in framesList)
            {
                tempSequence.Add(GetSequence(frame));
            }
            return tempSequence;
        }

        private void AddFramesToCurrentSequence(List<List<int>> framesList)
        {
            // Appends to the frames Loop is already cycling rather than replacing them.
            foreach (var frame in framesList)
            {
                currentSequence.Add(GetSequence(frame));
            }
        }

        /// <summary>
        /// Indices must lie in 0 to 31. The mask is always 32 long to match the length SetDotsState
        /// accepts.
        /// </summary>
        private bool[] GetSequence(List<int> activeDotNumbers)
        {
            bool[] dots = new bool[32];
            foreach (var dotNumber in activeDotNumbers)
            {
                dots[dotNumber] = true;
            }
            return dots;
        }

        private void SetDotsState(bool[] state)
        {
            // Any mask that is not exactly 32 entries is ignored, and a valid mask indexes Dots 0
            // to 31.
            if (state == null || state.Length != 32)
                return;
            for (int i = 0; i < state.Length; i++)
            {
                ToggleImage(Dots[i], state[i]);
            }
        }

        void ToggleImage(Image image, bool active)
        {
            if (active)
            {
                image.color = activeAlpha;
            }
            else
            {
                image.color = inactiveAplha;
            }
        }

        /// <summary>
        /// Spreads the dots evenly on the rectangle from (0,0) to (width,height). The spacing is
        /// the perimeter divided by the dot count. Each vertical side gets height / spacing dots,
        /// corners included, and the horizontal sides get only their inner dots. Placement order is
        /// right side from y = height down to 0, bottom right to left, left side upward, then top
        /// left to right. Example: 32 dots on 300 by 100 give spacing 25 and 4 dots per side 33.3
        /// apart. widthCount is 12, giving 10 inner dots 27.3 apart, so 28 dots are placed and dots
        /// 28 to 31 are hidden.
        /// </summary>
        void SetDotPositions()
        {
            int objCount = Dots.Length;
            float perimeter = 2 * (width + height);
            float distant = perimeter / objCount;
            int heightCount = (int)(height / distant);
            float verticalDistant = height / (heightCount - 1);

            int widthCount = (int)((objCount - (2 * heightCount)) * 0.5f);
            float horizontalDistant = width / (widthCount - 1);

            int currentInsert = 0;
            for (int i = heightCount - 1; i >= 0; i--)
            {
                Dots[currentInsert].rectTransform.anchoredPosition = new Vector2(width, i * verticalDistant);
                currentInsert++;
            }
            for (int j = widthCount - 2; j >= 1; j--)
            {
                Dots[currentInsert].rectTransform.anchoredPosition = new Vector2(j * horizontalDistant, 0);
                currentInsert++;
            }

            for (int i = 0; i < heightCount; i++)
            {
                Dots[currentInsert].rectTransform.anchoredPosition = new Vector2(0, i * verticalDistant);
                currentInsert++;
            }

            for (int j = 1; j < widthCount - 1; j++)
            {
                Dots[currentInsert].rectTransform.anchoredPosition = new Vector2(j * horizontalDistant, height);
                currentInsert++;
            }

            for (int i = 0; i < objCount; i++)
            {
                Dots[i].gameObject.SetActive(i < currentInsert);
            }
        }
    }
}
