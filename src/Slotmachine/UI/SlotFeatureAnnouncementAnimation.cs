/*
 * Plays a banner for special spin features, chosen by the type of the second spin in a result.
 * Only the coroutine path does work, because the Task override completes at once.
 * SpinItemTaskEnumerator returns a banner coroutine for free spins, respins and spin-till-lose,
 * and null for anything else.
 */
using System;
using DG.Tweening;
using Slotmachine.Logic.Models;
using System.Threading.Tasks;
using Assets.Scripts.UI.Sound;
using TalreBex;
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TalreBex.UI;

namespace Slotmachine.UI
{
    public class SlotFeatureAnnouncementAnimation : SlotBaseAnimation
    {
        private SlotUIManager slotUIManager;
        [SerializeField] private Image respinImage;
        [SerializeField] private Image freespinImage;
        [SerializeField] private Image fader;
        [SerializeField] private Image spinTillYouLoseImage;

        public override void Init(SlotUIManager slotUIManager)
        {
            this.slotUIManager = slotUIManager;
            respinImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Finishes immediately with no animation; callers that want the banner use the enumerator.
        /// </summary>
        public override Task SpinItemTask(SpinResult spinResult, int spinIndex)
        {
            return Task.FromResult<object>(null);
        }

        public override IEnumerator SpinItemTaskEnumerator(SpinResult spinResult, int spinIndex)
        {
            var mainSpinItemResult = spinResult.Spins[0];
            // Spins must hold at least two entries, because the feature is read from index 1.
            var spinItemResult = spinResult.Spins[1];

            switch (spinItemResult.Type)
            {

                case SpinResultType.FreeSpin:
                    // Free spins also play a one-shot sound effect before the banner.
                    var pathSound = "Slot.FreeSpin";
                    var nameSound = SoundManger.Instance.GetPath(pathSound);
                    TalreBex.AssetsManagment.AudioGlobalManager.Instance.Audio.TryPlayEffect(nameSound, false);
    
                    return GeneralAnimation(freespinImage);

                case SpinResultType.MysteriousRespin:
                    break;

                case SpinResultType.Respin:
                    return GeneralAnimation(respinImage);

                case SpinResultType.SpinTillLose:
                    return GeneralAnimation(spinTillYouLoseImage);
            }

            // MysteriousRespin and unlisted types yield no coroutine.
            return null;
        }

        /// <summary>
        /// Timeline: 1 s delay, fader on, 0.5 s scale and fade in, 1 s hold, 0.5 s scale and fade
        /// out, then image and fader off. That is 3 seconds in all.
        /// </summary>
        private IEnumerator GeneralAnimation(Image image)
        {
            // Starts invisible and at zero scale, so the first frame after activation shows
            // nothing.
            image.transform.localScale = Vector2.zero;
            image.color = new Color(1f, 1f, 1f ,0);
            image.gameObject.SetActive(true);

            var seq = DOTween.Sequence();
            seq.AppendInterval(1f);
            seq.AppendCallback(() =>
            {
                fader.gameObject.SetActive(true);
            });
            seq.Append(image.transform.DOScale(1, 0.5f));
            seq.Join(image.DOFade(1, 0.5f));
            seq.AppendInterval(1f);
            seq.Append(image.DOFade(0, 0.5f));
            seq.Join(image.transform.DOScale(0, 0.5f));
            seq.AppendCallback(() =>
            {
                image.gameObject.SetActive(false);
                fader.gameObject.SetActive(false);
            });

            yield return seq.WaitForCompletion();
        }
    }
}
