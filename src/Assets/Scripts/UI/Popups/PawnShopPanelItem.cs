/*
 * Drives one pawn-shop card through its life. Init fills the art, text and quality-tinted bubbles
 * from a PawnShopItemConfig. AnimateAppear plays an intro and leaves a pulsing tap-to-reveal
 * bubble on a bobbing card. OnTap stops those loops, plays the reveal and a sound, and notifies
 * PawnShopPanel.Instance, while AnimateDisappearReroll and FlyAndDisappear return sequences that
 * remove the card. The DOTween sequences in wooshSequence, itemSwimSequence and appearSequence are
 * shared between methods, so later calls kill earlier ones before starting, and the PrepareTo
 * methods set which children are visible before the animation that expects that state.
 */
namespace Assets.Scripts.UI.Popups {
    using DG.Tweening;

    using UnityEngine;
    using UnityEngine.UI;

    using UnitySWF.SWF;

    using TalreBex;
    using TalreBex.AssetsManagment;

	using Assets.Scripts.Game.ApiModels.Data;
	using Assets.Scripts.Game;
	using Assets.Scripts.UI.Sound;

	using AudioType = TalreBex.AssetsManagment.AudioType;

    public class PawnShopPanelItem : MonoBehaviour {
        [SerializeField]
        private Sprite[] bubbles;

        [SerializeField]
        private Sprite[] retrades;

        [SerializeField]
        private Sprite[] beforeTaps;

        [SerializeField]
        private Sprite[] tapToReveals;

        [SerializeField]
        private Color[] textColors;

        [SerializeField]
        private Image itemImage;

        [SerializeField]
        private Image newRibbonImage;

        [SerializeField]
        private Image bubble;

        [SerializeField]
        private Image reTradeBubble;

        [SerializeField]
        private Image beforeTapBubble;

        [SerializeField]
        private Image tapToReveal;

        [SerializeField]
        private RectTransform newRibbon;

        [SerializeField]
        private AnimationPlayer glowAnimationPlayer;

        [SerializeField]
        private AnimationPlayer tapToRevealAnimation;

        [SerializeField]
        private AnimationPlayer appearAnimation;

        [SerializeField]
        private AnimationPlayer dissapearAnimation;

        [SerializeField]
        private RectTransform thisRt;

        [SerializeField]
        private RectTransform animatedObjectRt;

        [SerializeField]
        private Text itemName;

        [SerializeField]
        private Text islandName;

        [SerializeField]
        private Button tapButton;

        [SerializeField]
        private CanvasGroup cg;

        [SerializeField]
        private CanvasGroup animatedObjectCg;

        private PawnShopItemConfig config;

        /// <summary>
        /// Public flag: Init clears it and OnTap sets it as the reveal starts.
        /// </summary>
        public bool IsRevealed;
		
		private string frontImageKey = "%_big";

        /// <summary>
        /// Endless loop that replays tapToRevealAnimation every second; built by TapToRevealWoosh
        /// and killed on tap.
        /// </summary>
        private Sequence wooshSequence;
        /// <summary>
        /// Endless one-second bob of the card; because its moves are relative, SetPosAndSize and
        /// OnTap kill it before placing the card.
        /// </summary>
        private Sequence itemSwimSequence;
        /// <summary>
        /// Intro timeline kept so a tap during the intro can cancel its pending callbacks.
        /// </summary>
        private Sequence appearSequence;
        private Vector2 itemInitialPosition;

		public void Init(PawnShopItemConfig config) {
			// Restores reveal state and full opacity so a card faded out by an earlier disappear
			// can be reused.
			IsRevealed = false;
            itemImage.sprite = config.sprite;
            itemImage.color = Color.white;
			this.config = config;

            cg.alpha = 1;

			var i = 0;

			// Maps quality to an index into bubbles, retrades, beforeTaps, tapToReveals and
			// textColors: unique is 2, rare is 1, any other string is 0, so each of those arrays
			// needs at least three entries.
			switch (config.data.collection_quality) {
				case "unique_quality_collection":
					i = 2;
					break;
				case "rare_quality_collection":
					i = 1;
					break;
				default:
					i = 0;
					break;
			}

			bubble.sprite = bubbles[i];
			reTradeBubble.sprite = retrades[i];
			beforeTapBubble.sprite = beforeTaps[i];
			tapToReveal.sprite = tapToReveals[i];

			itemName.color = textColors[i];

			// Replace strips every occurrence of "collection_", not only a prefix; e.g.
			// "collection_old_anchor" becomes "old_anchor", then "old anchor".
			var n = config.data.collection_name.Replace("collection_", string.Empty);
			itemName.text = n.Replace("_", " ");

			islandName.text = "(" + config.islandName + ")";
		}
        
        public void SetPosAndSize(Vector2 pos, Vector3 scale) {
            // Without this kill the bob's relative Y tweens would keep shifting the card off the
            // new position.
            if (itemSwimSequence != null) {
                itemSwimSequence.Kill();
                itemSwimSequence = null;
            }

            this.thisRt.anchoredPosition = pos;
            this.thisRt.localScale = scale;
        }
        
        public void OnTap() {
            // The intro is killed first because its pending callbacks would otherwise enable the
            // button or start TapToRevealWoosh after the reveal, restarting the loops stopped
            // below.
            if (appearSequence != null) {
                appearSequence.Kill();
                appearSequence = null;
            }

            appearAnimation.Stop();
            appearAnimation.Rewind();
            appearAnimation.gameObject.SetActive(false);

            if (wooshSequence != null) {
                wooshSequence.Kill();
                wooshSequence = null;
            }

            tapToRevealAnimation.Stop();

            if (itemSwimSequence != null) {
                itemSwimSequence.Kill();
                itemSwimSequence = null;
            }
            // The current position becomes the rest position that StopSwimSequence snaps back to.
            itemInitialPosition = thisRt.anchoredPosition;
            StopSwimSequence();

            StopWooshAnimation();
            // The reveal runs with no delay, and IsRevealed is set before its 0.4-second timeline
            // ends.
            AnimateReveal(0);
            IsRevealed = true;

            PawnShopPanel.Instance.OnRevealButton();

            // A new collection item takes priority over quality; otherwise quality picks the sound
            // as in Init, with any other quality getting the default reveal sound.
            if (GameLogic.Instance.CollectionsController.IsCollectionItemNew(config.data.collection_name)) {
            	PlaySoundEffect("PawnShop.RevealNewCollectionSnd");
            } else {
            	switch (config.data.collection_quality) {
	            	case "unique_quality_collection":
	            		PlaySoundEffect("PawnShop.RevealUniqueSnd");
	            		break;
	            	case "rare_quality_collection":
	            		PlaySoundEffect("PawnShop.RevealRareSnd");
	            		break;
	            	default:
	            		PlaySoundEffect("PawnShop.ReveatalreBexSnd");
	            		break;
	            	}
            }
        }

        /// <summary>
        /// Stops the bob and puts the card back at itemInitialPosition, undoing any partial offset
        /// from the relative tweens.
        /// </summary>
        public void StopSwimSequence() {
            itemSwimSequence.Kill();
            thisRt.anchoredPosition = itemInitialPosition;
        }

        /// <summary>
        /// Puts the card in its pre-intro state: content hidden and the tap-to-reveal bubble
        /// transparent at zero scale, which AnimateAppear then fades and grows in.
        /// </summary>
        public void PrepareToAppear() {
            tapToReveal.gameObject.SetActive(true);
            animatedObjectRt.gameObject.SetActive(false);
            itemName.gameObject.SetActive(false);
            islandName.gameObject.SetActive(false);

            animatedObjectRt.anchoredPosition = Vector2.zero;
            tapToReveal.color = new Color(1, 1, 1, 0);
            tapToReveal.rectTransform.localScale = Vector3.zero;
        }

        public void StopWooshAnimation() {
            wooshSequence.Kill();
            tapToRevealAnimation.Rewind();
        }

        /// <summary>
        /// Leaves only the before-tap bubble visible and the button disabled until AnimateAppear's
        /// timeline enables it.
        /// </summary>
        public void PrepareToTapToReveal() {
            bubble.gameObject.SetActive(false);
            reTradeBubble.gameObject.SetActive(false);
            beforeTapBubble.gameObject.SetActive(true);
            itemImage.gameObject.SetActive(false);
            newRibbon.gameObject.SetActive(false);
            tapButton.interactable = false;
        }

        /// <summary>
        /// Times are offset by delay; with delay 0 the intro plays at 0, content appears at 1.93 at
        /// alpha 0 and scale 0.6, grows to 1.4 by 2.18, shrinks to 0.95 by 2.33, settles at 1 by
        /// 2.43, the button enables at 2.63, and at 3.57 the intro stops and the woosh and bob
        /// loops start.
        /// </summary>
        public void AnimateAppear(float delay, bool playSound = false) {
            PrepareToAppear();
            appearAnimation.IsLooped = false;
            appearAnimation.Rewind();
            appearAnimation.gameObject.SetActive(true);

            var sequence = DOTween.Sequence();
            appearSequence = sequence;
            
            sequence.InsertCallback(delay, delegate {
                appearAnimation.Play();
            });
            
            delay += 1.93f;
            
            sequence.InsertCallback(delay, delegate {
                animatedObjectRt.gameObject.SetActive(true);

                animatedObjectCg.alpha = 0;

                animatedObjectRt.localScale = new Vector3(0.6f, 0.6f, 0.6f);

                PrepareToTapToReveal();
            });

            if (playSound) {
                sequence.InsertCallback(delay, delegate {
                    PawnShopPanel.Instance.PlaySoundEffect("PawnShop.TapToRevealSnd");
                });
            }

            sequence.Insert(delay, tapToReveal.DOFade(1, 0.2f));

            sequence.Insert(delay, animatedObjectCg.DOFade(1, 0.2f));

            sequence.Insert(delay, tapToReveal.rectTransform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.25f));

            sequence.Insert(delay, animatedObjectRt.DOScale(1.4f, 0.25f));

            delay += 0.25f;

            sequence.Insert(delay, animatedObjectRt.DOScale(0.95f, 0.15f));

            sequence.Insert(delay, tapToReveal.rectTransform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.15f));

            delay += 0.15f;

            sequence.Insert(delay, animatedObjectRt.DOScale(1f, 0.1f));

            sequence.Insert(delay, tapToReveal.rectTransform.DOScale(Vector3.one, 0.1f));

            // Enabled 0.3 seconds after the last scale step begins.
            sequence.InsertCallback(delay + 0.3f, delegate {
                tapButton.interactable = true;
            });

            delay += 1.24f;

            sequence.InsertCallback(delay, delegate {
                appearAnimation.Stop();
                appearAnimation.Rewind();
                appearAnimation.gameObject.SetActive(false);

                TapToRevealWoosh();
            });
        }

        /// <summary>
        /// The returned sequence lets the caller chain or wait. Image, ribbon and name fade over
        /// 0.3 seconds, then the whole card scales to zero over 0.2 while dissapearAnimation plays.
        /// </summary>
        public Sequence AnimateDisappearReroll(float delay, bool prepareToReroll) {
            var sequence = DOTween.Sequence();

            sequence.Insert(delay, itemImage.DOFade(0, 0.3f));

            sequence.Insert(delay, newRibbonImage.DOFade(0, 0.3f));

            sequence.Insert(delay, itemName.DOFade(0, 0.3f));

            delay += 0.3f;

            sequence.Insert(delay, thisRt.DOScale(new Vector3(0, 0, 0), 0.2f));

            // Rewound and set to play once now, so the callback starts it from the beginning.
            dissapearAnimation.Rewind();
            dissapearAnimation.IsLooped = false;
            sequence.InsertCallback(delay, delegate {
                dissapearAnimation.Play();
            });

            var nonTransparent = new Color(1, 1, 1, 1);
            // With prepareToReroll the faded parts return to opaque, scale returns to 1 and
            // PrepareToAppear runs, ready for another AnimateAppear; otherwise the card stays
            // faded at zero scale.
            if (prepareToReroll) {
                sequence.OnComplete(delegate {
                    itemImage.color = nonTransparent;
                    newRibbon.gameObject.SetActive(false);
                    newRibbonImage.color = nonTransparent;
                    itemImage.gameObject.SetActive(false);
                    thisRt.localScale = Vector3.one;
                    PrepareToAppear();
                });
            }

            return sequence;
        }

        public void TapToRevealWoosh() {
            if (wooshSequence != null) {
                wooshSequence.Kill();
                wooshSequence = null;
            }

            wooshSequence = DOTween.Sequence();

            tapToRevealAnimation.IsLooped = false;
            wooshSequence.AppendCallback(delegate {
                tapToRevealAnimation.Play();
            });

            wooshSequence.AppendInterval(1);

            wooshSequence.AppendCallback(delegate {
                tapToRevealAnimation.Rewind();
            });

            // -1 loops forever, until OnTap or StopWooshAnimation kills it.
            wooshSequence.SetLoops(-1);

            itemInitialPosition = thisRt.anchoredPosition;

            itemSwimSequence = DOTween.Sequence();

            // Down 5 units over 0.5 seconds, then up 5, relative to the current Y, so each loop
            // ends where it began.
            itemSwimSequence.Insert(0, thisRt.DOAnchorPosY(-5, 0.5f).SetRelative().SetEase(Ease.Linear));

            itemSwimSequence.Insert(0.5f, thisRt.DOAnchorPosY(5, 0.5f).SetRelative().SetEase(Ease.Linear));

            itemSwimSequence.SetLoops(-1);
        }

        /// <summary>
        /// Swaps from the tap-to-reveal state to the revealed state; the new ribbon shows only
        /// while the collection item is still new.
        /// </summary>
        public void PrepareToRevealAnimation() {
            tapToReveal.gameObject.SetActive(false);
            tapToReveal.color = Color.white;
            tapToReveal.rectTransform.localScale = Vector3.one;

            bubble.gameObject.SetActive(true);
            reTradeBubble.gameObject.SetActive(false);
            beforeTapBubble.gameObject.SetActive(false);
            itemImage.gameObject.SetActive(true);
            newRibbon.gameObject.SetActive(GameLogic.Instance.CollectionsController.IsCollectionItemNew(config.data.collection_name));
            newRibbonImage.color = Color.white;
            tapButton.interactable = false;
            islandName.gameObject.SetActive(true);
            itemName.gameObject.SetActive(true);
        }

        /// <summary>
        /// Squashes to 0.8, swaps in the revealed visuals, grows to 1.3, then plays the glow once
        /// and settles to 1: 0.4 seconds after delay in all.
        /// </summary>
        public void AnimateReveal(float delay) {
            var sequence = DOTween.Sequence();

            sequence.Insert(delay, animatedObjectRt.DOScale(0.8f, 0.1f));

            delay += 0.1f;
            sequence.InsertCallback(delay, delegate {
                PrepareToRevealAnimation();
            });

            sequence.Insert(delay, animatedObjectRt.DOScale(1.3f, 0.2f));

            delay += 0.2f;
            sequence.InsertCallback(delay, delegate {
                glowAnimationPlayer.IsLooped = false;
                glowAnimationPlayer.Rewind();
                glowAnimationPlayer.Play();
            });

            sequence.Insert(delay, animatedObjectRt.DOScale(1f, 0.1f));
        }

        /// <summary>
        /// Plays the disappear animation at delay, then from delay+0.2 fades the image while the
        /// animated object flies to the target's world position and shrinks linearly to zero over
        /// animationTime.
        /// </summary>
        public Sequence FlyAndDisappear(RectTransform target, float delay, float animationTime = 0.3f) {
            var sequence = DOTween.Sequence();
            dissapearAnimation.Rewind();
            dissapearAnimation.IsLooped = false;
            sequence.InsertCallback(delay, delegate {
                dissapearAnimation.Play();
            });
            delay += 0.2f;
            sequence.Insert(delay, itemImage.DOFade(0, 0.3f));

            sequence.Insert(delay, animatedObjectRt.DOMove(target.position, animationTime));

            sequence.Insert(delay, animatedObjectRt.DOScale(0, animationTime).SetEase(Ease.Linear));

            // Only the position is reset; scale stays at zero until AnimateAppear sets it to 0.6.
            sequence.OnComplete(delegate {
                animatedObjectRt.anchoredPosition = Vector2.zero;
            });

            return sequence;
        }

		/// <summary>
		/// Resolves the key to a path, loads the clip and plays it as an effect on the
		/// "general.popupappear" audio instance.
		/// </summary>
		private void PlaySoundEffect(string key) {
			var path = LSingleton<SoundManger>.Instance.GetPath(key);
			var clip = LSingleton<AudioGlobalManager>.Instance.Audio.GetAudioClip(path);
			AudioGlobalManager.GetAudioInstance("general.popupappear").Play(clip, AudioType.Effect);
		}
    }
}
