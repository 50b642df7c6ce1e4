/*
 * Scrolls three layers of UI clouds sideways in an endless loop. Each layer has two RectTransforms
 * that take turns, so one can re-enter while the other leaves. OnEnable records the starting
 * anchored positions once, then builds a single looping DOTween sequence with two 120-second
 * linear legs. In the first leg copy 1 moves out to a fixed X while copy 2 slides into copy 1's
 * start; copy 1 is then parked at copy 2's start and the roles swap. Every loop begins by
 * restoring all six recorded positions, and re-enabling restarts the existing sequence instead of
 * building a new one.
 */
using UnityEngine;
using DG.Tweening;

public class CloudsAnimation : MonoBehaviour
{

    [SerializeField]
    private RectTransform bottom1;

    [SerializeField]
    private RectTransform bottom2;

    [SerializeField]
    private RectTransform middle1;

    [SerializeField]
    private RectTransform middle2;

    [SerializeField]
    private RectTransform front1;

    [SerializeField]
    private RectTransform front2;

    private Sequence sequence;

    /// <summary>
    /// Starting anchored positions, recorded once by CachePositions; the tween targets built in
    /// AppendAnimation read their X values, so they must be set before the sequence is built.
    /// </summary>
    private Vector2 cb1;
    private Vector2 cb2;
    private Vector2 cm1;
    private Vector2 cm2;
    private Vector2 cf1;
    private Vector2 cf2;

    /// <summary>
    /// Fixed anchored X targets where the leaving copy of each layer ends; unlike the returning
    /// copy's target, they do not depend on the recorded positions.
    /// </summary>
    private float finalPosXBottom = -555;
    private float finalPosXMid = 660;
    private float finalPosXFront = -1200;
    /// <summary>
    /// Seconds per leg, so one full loop takes about 240.1 seconds including the 0.1-second pause.
    /// </summary>
    private float animationTime = 120;

    private void OnEnable()
    {
        if (this.sequence != null)
        {
            this.sequence.Restart();
        }
        else
        {
            // Positions must be recorded before AppendAnimation, because the tween end values are
            // read from them while the sequence is built.
            this.CachePositions();
            this.sequence = DOTween.Sequence();
            this.AppendAnimation();
            // -1 loops forever; each loop replays from the ResetPositions callback at the start of
            // the sequence.
            this.sequence.SetLoops(-1);
        }
    }

    private void AppendAnimation()
    {
        this.sequence.AppendCallback(() =>
        {
            ResetPositions();
        });

        this.sequence.Append(this.bottom1
            .DOAnchorPosX(this.finalPosXBottom, this.animationTime)
            .SetEase(Ease.Linear));
        // Join runs this in parallel with the previous Append, so copy 2 reaches copy 1's starting
        // X exactly when copy 1 reaches its final X.
        this.sequence.Join(this.bottom2
            .DOAnchorPosX(this.cb1.x, this.animationTime)
            .SetEase(Ease.Linear));

        this.sequence.Join(this.middle1
            .DOAnchorPosX(this.finalPosXMid, this.animationTime)
            .SetEase(Ease.Linear));
        this.sequence.Join(this.middle2
            .DOAnchorPosX(this.cm1.x, this.animationTime)
            .SetEase(Ease.Linear));

        this.sequence.Join(this.front1
            .DOAnchorPosX(this.finalPosXFront, this.animationTime)
            .SetEase(Ease.Linear));
        this.sequence.Join(this.front2
            .DOAnchorPosX(this.cf1.x, this.animationTime)
            .SetEase(Ease.Linear));

        // rebing
        this.sequence.AppendCallback(() =>
        {
            this.bottom1.anchoredPosition = this.cb2;
            this.middle1.anchoredPosition = this.cm2;
            this.front1.anchoredPosition = this.cf2;
        });


        // Short gap after the reposition callback before the second leg starts.
        this.sequence.AppendInterval(0.1f);
        this.sequence.Append(this.bottom2
            .DOAnchorPosX(this.finalPosXBottom, this.animationTime)
            .SetEase(Ease.Linear));
        this.sequence.Join(this.bottom1
            .DOAnchorPosX(this.cb1.x, this.animationTime)
            .SetEase(Ease.Linear));

        this.sequence.Join(this.middle2
            .DOAnchorPosX(this.finalPosXMid, this.animationTime)
            .SetEase(Ease.Linear));
        this.sequence.Join(this.middle1
            .DOAnchorPosX(this.cm1.x, this.animationTime)
            .SetEase(Ease.Linear));

        this.sequence.Join(this.front2
            .DOAnchorPosX(this.finalPosXFront, this.animationTime)
            .SetEase(Ease.Linear));
        this.sequence.Join(this.front1
            .DOAnchorPosX(this.cf1.x, this.animationTime)
            .SetEase(Ease.Linear));


    }

    private void CachePositions()
    {
        this.cb1 = this.bottom1.anchoredPosition;
        this.cb2 = this.bottom2.anchoredPosition;

        this.cm1 = this.middle1.anchoredPosition;
        this.cm2 = this.middle2.anchoredPosition;

        this.cf1 = this.front1.anchoredPosition;
        this.cf2 = this.front2.anchoredPosition;
    }

    private void ResetPositions()
    {
        this.bottom1.anchoredPosition = this.cb1;
        this.bottom2.anchoredPosition = this.cb2;

        this.middle1.anchoredPosition = this.cm1;
        this.middle2.anchoredPosition = this.cm2;

        this.front1.anchoredPosition = this.cf1;
        this.front2.anchoredPosition = this.cf2;
    }
}
