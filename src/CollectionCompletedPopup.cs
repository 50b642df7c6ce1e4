/*
 * Popup shown when an island collection is completed. It fills the reward rows from the active
 * island's configuration and runs an intro animation. On the collect press it plays fly-out reward
 * animations before granting the reward. OnShowing must run before OnOkButtonPress, since it
 * stores the reward data that the collect coroutine applies and then clears. The isCollecting
 * flag, reset on each show, lets only one press through per showing.
 */
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex.AssetsManagment;
using System.Collections;
using TalreBex;
using TalreBex.BucketStorageUI;
using TalreBex.UI;
using TalreBex.UI.Canvas;

using UnityEngine;
using UnityEngine.UI;

using AchievementKeys = Assets.Scripts.Game.AchievementKeys;

using Logger = TeldaRen.LLogger;


public class CollectionCompletedPopup : BasePopup
{
    [SerializeField] private FlyingObjects coinAnimation;
    [SerializeField] private FlyingObjects bingoAnimation;
    [SerializeField] private FlyingObjects boosterAnimation;
    [SerializeField] private ImageText2 coinText;
    [SerializeField] private ImageText2 bingoCoinText;
    [SerializeField] private ImageText2 boosterText;

    [SerializeField] private RectTransform bubbleRT;
    [SerializeField] private RectTransform ray;
    [SerializeField] private GameObject coinGO;
    [SerializeField] private GameObject bingoCoinGO;
    [SerializeField] private GameObject boosterGO;

    [SerializeField] private Image youWinText;
    [SerializeField] private RectTransform collectButton;

    [SerializeField] private CanvasGroup rewards;

    [SerializeField] private BucketImage islandImage;

    private RewardItem rewardData;

    private bool isCollecting;

    #region BasePopup

    protected override void OnShowing()
    {
        // Set before base.OnShowing so the value is already in place when the base showing logic
        // runs.
        defaultBlockerAlpha = 0.8f;
        base.OnShowing();

        SetReward();
        isCollecting = false;

        ray.localScale = Vector2.zero;

        collectButton.gameObject.SetActive(true);
        // The looping collect-button animation stays off until the intro reaches its final
        // callback, so it does not compete with the scale-up from zero.
        collectButton.GetComponent<CollectButtonAnimation>().enabled = false;
        collectButton.localScale = Vector2.zero;

        bubbleRT.localScale = Vector2.zero;
        rewards.alpha = 0;

        youWinText.color = new Color(1, 1, 1, 0);
        // The title starts transparent and 31 units up, then fades in while moving to y = 1.
        youWinText.rectTransform.localPosition = new Vector2(0, 31);

        // Intro order: a wait of one AnimationTime, then the bubble scales in. Next the title
        // fades and moves while the ray scales over three times as long. Finally the rewards fade
        // in and the collect button scales up.
        var time = AnimationTime;
        var seq = DOTween.Sequence();
        seq.AppendInterval(time);

        seq.Append(bubbleRT.DOScale(1, time));

        seq.Append(youWinText.DOFade(1, time));
        seq.Join(ray.DOScale(1, time * 3));
        seq.Join(youWinText.rectTransform.DOLocalMoveY(1, time));

        seq.Append(rewards.DOFade(1, time));

        seq.Append(collectButton.DOScale(1, time));
        seq.AppendCallback(() =>
        {
            collectButton.GetComponent<CollectButtonAnimation>().enabled = true;
        });

        seq.Play();

        PlaySoundCollectionPopupAppear();
    }

    public override void OnOkButtonPress()
    {
        if (isCollecting)
        {
            return;
        }
        isCollecting = true;

        // The achievement progress and the collected-reward record are written at press time,
        // before the animation ends. The reward itself is applied later, in CollectCoroutine.
        GameLogic.Instance.AchievementsController.ApplyAchievementProgress(
            1,
            AchievementKeys.ExplorationCompleteCollectionOfIslandByAlias,
            Context.ContextLogic.IslandConfiguration.Alias);

        StartCoroutine(CollectCoroutine());

        GameLogic.Instance.PlayerStorage.AddPlayerCollectedCollectionCompleteReward(Context.ContextLogic.IslandConfiguration.Alias);
    }

    #endregion

    private void SetReward()
    {
        var currentIslandData = Context.ContextLogic.IslandConfiguration;
        if (currentIslandData == null)
        {
            throw new System.Exception("no active island");
        }

        // Uses the same icon name pattern as the map items: a fixed prefix plus the island alias.
        islandImage.ImageName = "ui_collection_icon_" + currentIslandData.Alias;
        islandImage.UpdateImage();

        rewardData = currentIslandData.CollectionReward;
        // With no reward, the method logs and returns, leaving the coin, credit and booster
        // objects in whatever active state they already had.
        if (rewardData == null)
        {
            Logger.Current.Error("[CollectionCompletedPopup] Completed collection reward null");
            return;
        }

        if (rewardData.Coins > 0)
        {
            coinGO.SetActive(true);
            coinText.SetText(rewardData.Coins.ToString());
        }
        else
        {
            coinGO.SetActive(false);
        }

        if (rewardData.BingoCredits > 0)
        {
            bingoCoinGO.SetActive(true);
            bingoCoinText.SetText(rewardData.BingoCredits.ToString());
        }
        else
        {
            bingoCoinGO.SetActive(false);
        }

        // A non-empty Boosters collection takes precedence and shows the sum of its values, so
        // values 2 and 3 show 5. Otherwise the count of entries in the restriction and specific
        // lists is shown.
        if (rewardData.Boosters != null
            && rewardData.Boosters.Count > 0)
        {
            Debug.LogError("boom");
            boosterGO.SetActive(true);

            var boostersAmount = 0;
            foreach (var booster in rewardData.Boosters)
            {
                boostersAmount += booster.Value;
            }

            boosterText.SetText(boostersAmount.ToString());
        }
        else if ((rewardData.BoostersRestriction != null && rewardData.BoostersRestriction.Count > 0)
            || (rewardData.SpecificBoosters != null && rewardData.SpecificBoosters.Count > 0))
        {
            boosterGO.SetActive(true);

            var boostersAmount = 0;
            if (rewardData.BoostersRestriction != null && rewardData.BoostersRestriction.Count > 0)
            {
                boostersAmount += rewardData.BoostersRestriction.Count;
            }

            if (rewardData.SpecificBoosters != null && rewardData.SpecificBoosters.Count > 0)
            {
                boostersAmount += rewardData.SpecificBoosters.Count;
            }

            boosterText.SetText(boostersAmount.ToString());
        }
        else
        {
            boosterGO.SetActive(false);
        }
    }

    /// <summary>
    /// Each visible reward row starts stepDelay after the previous visible one. Coins, credits and
    /// boosters start at 0, 0.15 and 0.3 s, or credits start at 0 if coins are hidden. The sounds
    /// play while the sequence is being built, not when each row starts.
    /// </summary>
    private Sequence RewardAnimation()
    {
        const float stepDelay = 0.15f;
        const int stepsAmount = 3;
        const float animationDelay = 0.1f;
        const float animationStepTime = 0.5f;

        var seq = DOTween.Sequence();
        var step = 0;
        if (coinGO.activeSelf)
        {
            seq.Insert(step * stepDelay,
                coinAnimation.Play(stepsAmount, animationDelay, animationStepTime, true));
            seq.Insert(step * stepDelay,
                coinText.TweenDigits(0, animationStepTime));
            step++;

            this.PlaySoundRewardAdded("ResultPanel.CoinsAdded");
        }

        if (bingoCoinGO.activeSelf)
        {
            seq.Insert(step * stepDelay,
                bingoAnimation.Play(stepsAmount, animationDelay, animationStepTime, true));
            seq.Insert(step * stepDelay,
                bingoCoinText.TweenDigits(0, animationStepTime));
            step++;

            this.PlaySoundRewardAdded("ResultPanel.BingoCreditsAdded");
        }

        if (boosterGO.activeSelf)
        {
            seq.Insert(step * stepDelay,
                boosterAnimation.Play(stepsAmount, animationDelay, animationStepTime, true));
            seq.Insert(step * stepDelay,
                boosterText.TweenDigits(0, animationStepTime));

            this.PlaySoundRewardAdded("ResultPanel.BosterAdded");
        }

        return seq;
    }

    private IEnumerator CollectCoroutine()
    {
        // Waits for the whole reward sequence. Only then does it run the base OK handling, apply
        // the stored reward and clear it.
        yield return RewardAnimation().WaitForCompletion();

        base.OnOkButtonPress();
        
        GameLogic.Instance.PlayerStorage.ApplyCollectionReward(rewardData);
        
        rewardData = null;
    }

    #region Sound

    private void PlaySoundRewardAdded(string key)
    {
        var name = LSingleton<SoundManger>.Instance.GetPath(key);
        LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(name);
    }

    private void PlaySoundCollectionPopupAppear()
    {
        // The appear sound plays through the named popup-appear audio instance, not through the
        // general effect call used for the reward sounds.
        var name = LSingleton<SoundManger>.Instance.GetPath("Collection.CompletedPopupAppear");
        var audioClip = LSingleton<AudioGlobalManager>.Instance.Audio.GetAudioClip(name);
        AudioGlobalManager.GetAudioInstance("general.popupappear")
            .Play(audioClip, TalreBex.AssetsManagment.AudioType.Effect, 0);
    }

    #endregion
}
