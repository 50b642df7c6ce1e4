/*
 * Shows an achievement's medals either as a single medal or as a row of three, in one of three
 * colors, and can play a SWF animation before the static image appears. ShowMedals is the entry
 * point. With animate set, it hides the image for the step and calls AnimateMedals. The play-end
 * handler there calls ShowMedals again with animate false, which switches on the static images.
 * Each color has its own Image array, where indices 0 to 2 serve the three-medal row and index 3
 * the single medal, so every array needs at least four entries.
 */
namespace Assets.Scripts.UI.Popups
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using UnitySWF;
    using UnitySWF.SWF;

    public class AchievementPopupItemMedalsWidget : MonoBehaviour
    {
        [SerializeField]
        private GameObject oneMedalView;
        [SerializeField]
        private GameObject threeMedalsView;
        [SerializeField]
        private AnimationPlayer singleMedal;
        [SerializeField]
        private AnimationPlayer firstMedal;
        [SerializeField]
        private AnimationPlayer secondMedal;
        [SerializeField]
        private AnimationPlayer thirdMedal;
        [SerializeField]
        private FileAsset swfFileAsset;
        [SerializeField]
        private Image[] blueMedals;
        [SerializeField]
        private Image[] greenMedals;
        [SerializeField]
        private Image[] redMedals;

        /// <summary>
        /// First toggles between the two layouts, then draws either the animated or the static
        /// state. step counts earned medals: for a triple it is how many of the three are lit, and
        /// for a single any value above zero lights it. Zero or less lights nothing. The static
        /// path only ever switches images on, never off, so images lit by an earlier call stay lit.
        /// </summary>
        public void ShowMedals(MedalColor color, bool isTripple, bool animate, int step = 0)
        {
            this.oneMedalView.SetActive(!isTripple);
            this.threeMedalsView.SetActive(isTripple);
            if (animate)
            {
                this.TurnOffMedalForCurrentStep(step, color);
                this.AnimateMedals(color, isTripple, step);
            }
            else
            {
                Image[] source = null;
                switch (color)
                {
                    case MedalColor.Green:
                        source = this.greenMedals;
                        break;

                    case MedalColor.Blue:
                        source = this.blueMedals;
                        break;

                    case MedalColor.Red:
                        source = this.redMedals;
                        break;

                    default:
                        break;
                }
                // Triple row: step is clamped to 3 and indices 0 to step-1 are lit, so step 2
                // lights indices 0 and 1, and step 5 lights 0, 1 and 2.
                if (isTripple)
                {
                    if (step > 0)
                    {
                        if (step > 3)
                        {
                            step = 3;
                        }
                        for (int k = 0; k < step; k++)
                        {
                            source[k].gameObject.SetActive(true);
                        }
                    }
                }
                else if (step > 0)
                {
                    // The single layout always uses the fourth image of the color's array.
                    source[3].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Deactivates the image at index step of the color's array so the animation can play over
        /// that spot; step must be a valid index of that array.
        /// </summary>
        private void TurnOffMedalForCurrentStep(int step, MedalColor color)
        {
            Image[] source = null;
            switch (color)
            {
                case MedalColor.Green:
                    source = this.greenMedals;
                    break;

                case MedalColor.Blue:
                    source = this.blueMedals;
                    break;

                case MedalColor.Red:
                    source = this.redMedals;
                    break;

                default:
                    break;
            }
            source[step].gameObject.SetActive(false);
        }

        /// <summary>
        /// Picks the animation names for the color and plays them from swfFileAsset on the player
        /// that matches the layout and step. On play end the handler hides that player and calls
        /// ShowMedals with animate false. It passes the same captured color, isTripple and step, so
        /// the static redraw lights exactly the medal that was animated.
        /// </summary>
        private void AnimateMedals(MedalColor color, bool isTripple, int step = 0)
        {
            if (!isTripple)
            {
                string animationName = string.Empty;
                // The single player is activated before the step check, so with step zero or less
                // it stays active and no animation is started.
                this.singleMedal.gameObject.SetActive(true);
                switch (color)
                {
                    case MedalColor.Green:
                        animationName = "greenStar";
                        break;

                    case MedalColor.Blue:
                        animationName = "BlueStar";
                        break;

                    case MedalColor.Red:
                        animationName = "redStar";
                        break;

                    default:
                        break;
                }
                if (step > 0)
                {
                    this.singleMedal.SetData(this.swfFileAsset, animationName);
                    this.singleMedal.OnPlayEnd += new Action<AnimationPlayer>(delegate (AnimationPlayer obj) {
                        this.singleMedal.gameObject.SetActive(false);
                        this.ShowMedals(color, isTripple, false, step);
                    });
                    this.singleMedal.Play(animationName, false);
                }
            }
            else
            {
                string firstAnimation = string.Empty;
                string secondAnimation = string.Empty;
                string thirdAnimation = string.Empty;
                switch (color)
                {
                    case MedalColor.Green:
                        firstAnimation = "green1";
                        secondAnimation = "green2";
                        thirdAnimation = "green3";
                        break;

                    case MedalColor.Blue:
                        firstAnimation = "Blue1";
                        secondAnimation = "Blue2";
                        thirdAnimation = "Blue3";
                        break;

                    case MedalColor.Red:
                        firstAnimation = "red1";
                        secondAnimation = "red2";
                        thirdAnimation = "red3";
                        break;

                    default:
                        break;
                }
                // Only steps 1, 2 and 3 start an animation, each on its own player. Any other step
                // does nothing, and steps above 3 are not clamped here as they are in the static
                // path.
                switch (step)
                {
                    case 1:
                        this.firstMedal.gameObject.SetActive(true);
                        this.firstMedal.SetData(this.swfFileAsset, firstAnimation);
                        this.firstMedal.OnPlayEnd += new Action<AnimationPlayer>(delegate (AnimationPlayer obj) {
                            this.firstMedal.gameObject.SetActive(false);
                            this.ShowMedals(color, isTripple, false, step);
                        });
                        this.firstMedal.Play(firstAnimation, false);
                        break;

                    case 2:
                        this.secondMedal.gameObject.SetActive(true);
                        this.secondMedal.SetData(this.swfFileAsset, secondAnimation);
                        this.secondMedal.OnPlayEnd += new Action<AnimationPlayer>(delegate (AnimationPlayer obj) {
                            this.secondMedal.gameObject.SetActive(false);
                            this.ShowMedals(color, isTripple, false, step);
                        });
                        this.secondMedal.Play(secondAnimation, false);
                        break;

                    case 3:
                        this.thirdMedal.gameObject.SetActive(true);
                        this.thirdMedal.SetData(this.swfFileAsset, thirdAnimation);
                        this.thirdMedal.OnPlayEnd += new Action<AnimationPlayer>(delegate (AnimationPlayer obj) {
                            this.thirdMedal.gameObject.SetActive(false);
                            this.ShowMedals(color, isTripple, false, step);
                        });
                        this.thirdMedal.Play(thirdAnimation, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Each value selects one Image array and one set of animation names. A value outside these
        /// three leaves the array null.
        /// </summary>
        public enum MedalColor
        {
            Green,
            Blue,
            Red
        }
    }
}
