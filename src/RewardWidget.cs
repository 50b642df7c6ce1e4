/*
 * Displays one reward bubble. SetData picks the SWF asset for the reward type. Animate flies the
 * bubble to a target and counts its amount up from zero. Collect first completes that sequence, so
 * the count-down always starts from the full amount, then plays the closing animation.
 */
#region

using Assets.Scripts;
using Bingo;
using DG.Tweening;
using TalreBex;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;
using UnitySWF;
using UnitySWF.SWF;

#endregion

public class RewardWidget : MonoBehaviour {
    public AnimationPlayer rewardSwf;
    public Text amountText;

    public FileAsset coinsSwf;
    public FileAsset xpSwf;
    public FileAsset bingoCreditsSwf;
    public FileAsset antiCooldownSwf;
    public FileAsset collectionSwf;
    public FileAsset freeSpotSwf;
    public FileAsset doubleFreeSpotSwf;

    public FileAsset instantSwf;
    public FileAsset goldenBagSwf;
    public FileAsset doubleXpSwf;
    public FileAsset extraCoinsSwf;

    public FileAsset defaultSwf;

    private const string BubbleStatic = "bubbleStatic";

    private const string BubbleClose = "bubbleClose";

    private int rewardAmount;
    private int currentRewardAmount;
    private Sequence animationSequence;


    public void SetData(IRewardItemDynamic reward) {
        rewardAmount = reward.value;
        // Every known type uses the bubbleStatic label of its own asset; an unknown type is logged
        // as an error and falls back to defaultSwf.
        switch (reward.type) {
            case "coins":
                rewardSwf.SetData(coinsSwf, BubbleStatic);
                break;

            case "xp":
                rewardSwf.SetData(xpSwf, BubbleStatic);
                break;

            case "bingo_credits":
                rewardSwf.SetData(bingoCreditsSwf, BubbleStatic);
                break;

            case "anti_cooldown_booster":
                rewardSwf.SetData(antiCooldownSwf, BubbleStatic);
                break;

            case "collection_booster":
                rewardSwf.SetData(collectionSwf, BubbleStatic);
                break;

            case "free_spot_booster":
                rewardSwf.SetData(freeSpotSwf, BubbleStatic);
                break;

            case "double_free_spot_booster":
                rewardSwf.SetData(doubleFreeSpotSwf, BubbleStatic);
                break;

            case "instant_booster":
                rewardSwf.SetData(instantSwf, BubbleStatic);
                break;

            case "golden_bag_booster":
                rewardSwf.SetData(goldenBagSwf, BubbleStatic);
                break;

            case "extra_coins_booster":
                rewardSwf.SetData(extraCoinsSwf, BubbleStatic);
                break;

            case "double_xp_booster":
                rewardSwf.SetData(doubleXpSwf, BubbleStatic);
                break;

            default:
                LLogger.Current.ErrorFormat("[ChestRewardWidget] not expected reward type {0}", reward.type);
                rewardSwf.SetData(defaultSwf, BubbleStatic);
                break;
        }
    }

    public float AnimationLength {
        // The length of the bubbleClose clip, the part that Collect plays.
        get { return SWFAnimationUtils.GetAnimationClipLenght(rewardSwf, BubbleClose); }
    }

    public void Animate(Vector2 targetPosition, float flyDuration, float flyDelay, float amountTweenTime) {
        // The text stays empty through the delay and the flight; the count-up to the value from
        // SetData starts only after the move ends.
        amountText.text = string.Empty;
        currentRewardAmount = 0;

        animationSequence = DOTween.Sequence()
            .AppendInterval(flyDelay)
            .Append(transform.DOLocalMove(targetPosition, flyDuration))
            .Append(DOTween.To(() => currentRewardAmount, x => {
                             currentRewardAmount = x;
                             amountText.text = x.ToString();
                         }, rewardAmount,
                         amountTweenTime))
            .Play();
    }

    public void Collect(float amountTweenTime) {
        if(animationSequence != null)
        {
            // Completing the sequence jumps the flight and the count-up to their end, so a reward
            // of 50 always counts from 50 down to 0.
            animationSequence.Complete();
        }

        DOTween.To(() => currentRewardAmount, x => {
                         currentRewardAmount = x;
                         amountText.text = x.ToString();
                     }, 0,
                     amountTweenTime).OnComplete(() => {
                                                     amountText.text = string.Empty;
                                                     rewardSwf.Play(BubbleClose, false);
                                                 });
    }
}
