/*
 * Plays an endless twinkle over the star images, flashing random distinct subsets of stars one
 * after another.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StarsSlotLobby : MonoBehaviour
{
    [SerializeField]
    private Image[] stars;

    private Sequence sequence;
    public int sequencePatternsAmount = 5;
    public int starsHighlightedOnce = 12;
    public float animationStepTime = 5f;

    public void AnimateStars()
    {
        // Restarting kills the old sequence, then resets every star to transparent and zero scale
        // so a half-played tween leaves no trace.
        if (sequence != null)
        {
            sequence.Kill();
            sequence = null;
        }

        Color c = new Color(1, 1, 1, 0);
        foreach (var star in stars)
        {
            star.color = c;
            star.rectTransform.localScale = Vector3.zero;
        }

        // Patterns are built once, so each loop replays the same order.
        List<int[]> stepIndices = new List<int[]>();
        for (int p = 0; p < sequencePatternsAmount; p++)
        {
            int[] pattern = new int[starsHighlightedOnce];
            for (int i = 0; i < pattern.Length; i++)
            {
                bool ok = false;
                int newIndex = 0;
                // Redraws until the index differs from all earlier ones in this pattern, which
                // needs at least starsHighlightedOnce stars or it cannot finish.
                while (!ok)
                {
                    newIndex = Random.Range(0, stars.Length);
                    ok = true;
                    for (int k = 0; k < i; k++)
                    {
                        if (newIndex == pattern[k]) ok = false;
                    }
                }
                pattern[i] = newIndex;
            }
            stepIndices.Add(pattern);
        }

        sequence = DOTween.Sequence();

        float pos = 0f;
        // With defaults, time is 5 / 12 ≈ 0.417 s: each star fades in over that time, waits one
        // more step, then fades out.
        float time = animationStepTime / starsHighlightedOnce;

        foreach (var indices in stepIndices)
        {
            foreach (var i in indices)
            {
                sequence.Insert(pos, stars[i].DOColor(Color.white, time));
                sequence.Insert(pos, stars[i].rectTransform.DOScale(Vector3.one, time));

                sequence.Insert(pos + time * 2, stars[i].DOColor(c, time));
                sequence.Insert(pos + time * 2, stars[i].rectTransform.DOScale(Vector3.zero, time));
                // Next star starts half a step later, so a 12-star pattern spans 2.5 s and stars
                // overlap.
                pos += time / 2f;
            }
        }
        sequence.SetLoops(-1);
    }
}
