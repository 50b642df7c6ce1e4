/*
 * Plays an endless wobble on a button while the component is enabled: four steps of stepDuration
 * each, in which rotation, scale and fade change together. Disabling kills the loop and restores
 * the resting pose.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JetBrains.Annotations;


public class CollectButtonAnimation : MonoBehaviour
{
    #region Inspector

    [SerializeField] private RectTransform buttonRT;
    [SerializeField] private Image fadeImage;

    #endregion

    #region Private

    private Sequence seq;

    [SerializeField] private float stepDuration = 0.5f;
    #endregion

    [UsedImplicitly]
    void OnEnable()
    {
        // Starts fully opaque so the first step fades out from full alpha.
        var color = fadeImage.color;
        color.a = 1;
        fadeImage.color = color;

        seq = DOTween.Sequence();

        // One loop runs in four steps. It tilts to 3° while shrinking to 0.85 and fading out,
        // returns to 0° while growing to 1.12 and fading in, tilts to -3° while shrinking and
        // fading out, then returns to 0° at scale 1 while fading in. At 0.5 s per step, one loop
        // lasts 2 s.
        seq.Append(buttonRT.DORotate(new Vector3(0, 0, 3), stepDuration, RotateMode.Fast));
        seq.Join(buttonRT.DOScale(0.85f * Vector3.one, stepDuration));
        seq.Join(fadeImage.DOFade(0, stepDuration));

        seq.Append(buttonRT.DORotate(new Vector3(0, 0, 0), stepDuration, RotateMode.Fast));
        seq.Join(buttonRT.DOScale(1.12f * Vector3.one, stepDuration));
        seq.Join(fadeImage.DOFade(1, stepDuration));

        seq.Append(buttonRT.DORotate(new Vector3(0, 0, -3), stepDuration, RotateMode.Fast));
        seq.Join(fadeImage.DOFade(0, stepDuration));
        seq.Join(buttonRT.DOScale(0.85f * Vector3.one, stepDuration));

        seq.Append(buttonRT.DORotate(new Vector3(0, 0, 0), stepDuration, RotateMode.Fast));
        seq.Join(fadeImage.DOFade(1, stepDuration));
        seq.Join(buttonRT.DOScale(Vector3.one, stepDuration));

        // -1 repeats the sequence forever, so only OnDisable stops it.
        seq.SetLoops(-1);
        seq.Play();
    }

    [UsedImplicitly]
    private void OnDisable()
    {
        seq.Kill(true);
        seq = null;

        // Resets scale and rotation so the next OnEnable starts from the same pose, wherever the
        // loop was stopped.
        buttonRT.localScale = Vector3.one;
        buttonRT.rotation = Quaternion.identity;
    }
}
