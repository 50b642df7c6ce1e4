/*
 * Bonus popup for a collected reward, with three layouts: coins only, credits only, or both. Init
 * hides all flying objects, picks a layout from the reward amounts and fills in the numbers.
 * Pressing collect adds the reward to player storage, hides the button and runs one sequence. In
 * it the flying objects play and the shown amounts count down to zero, with the credits starting
 * 0.15 s after the coins when both are shown. The popup closes when the sequence completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FacebookBonusPopup : TalreBex.UI.Canvas.BasePopup
{
    [SerializeField] private TalreBex.UI.FlyingObjects coinsViewMoveables;
    [SerializeField] private TalreBex.UI.FlyingObjects bingoCreditsViewMoveables;
    [SerializeField] private TalreBex.UI.FlyingObjects bothViewCoinsMoveables;
    [SerializeField] private TalreBex.UI.FlyingObjects bothViewBingoCreditsMoveables;
    [SerializeField] private Image coinsViewIcon;
    [SerializeField] private Image bingoViewCreditsIcon;
    [SerializeField] private Text currencyText;
    [SerializeField] private Text bothViewCoinsText;
    [SerializeField] private Text bothViewBingoCreditsText;
    [SerializeField] private GameObject oneItemViewGo;
    [SerializeField] private GameObject bothItemsViewGo;
    [SerializeField] private RectTransform flyTarget;
    [SerializeField] private RectTransform collectButton;

    private FbPopupView currentView;
    private Assets.Scripts.Game.CollectItem reward;
    private Vector2 decreasedSize = new Vector2(30f, 32f);

    /// <summary>
    /// Re-shows the collect button each time the popup appears, since pressing it hides the button.
    /// </summary>
    protected override void OnShown()
    {
        collectButton.gameObject.SetActive(true);
        base.OnShown();
    }

    /// <summary>
    /// Flying objects stay hidden until collect is pressed, so only the static amounts show at
    /// first.
    /// </summary>
    public void Init(Assets.Scripts.Game.CollectItem reward)
    {
        coinsViewMoveables.gameObject.SetActive(false);
        bingoCreditsViewMoveables.gameObject.SetActive(false);
        bothViewCoinsMoveables.gameObject.SetActive(false);
        bothViewBingoCreditsMoveables.gameObject.SetActive(false);

        this.reward = reward;
        currentView = CurrentView(reward.Reward);
        SwitchToView();
    }

    public void OnCollectButtonPressed()
    {
        // The reward goes to storage before any animation, so the tweens only update the display.
        Assets.Scripts.GameLogic.Instance.PlayerStorage.Collect(reward);
        collectButton.gameObject.SetActive(false);
        var sequence = DOTween.Sequence();
        switch (currentView)
        {
            case FbPopupView.CoinsOnly:
                coinsViewMoveables.gameObject.SetActive(true);
                PlaySoundCoinsAdded("ResultPanel.CoinsAdded");
                // Inserting both tweens at time 0 runs the flight and the text countdown together.
                sequence.Insert(0, coinsViewMoveables.Play(3, 0.1f, 0.5f, true));
                sequence.Insert(0, TweenDigits(currencyText, 0, 0.5f));
                break;
            case FbPopupView.BingoCreditsOnly:
                bingoCreditsViewMoveables.gameObject.SetActive(true);
                PlaySoundCoinsAdded("ResultPanel.BingoCreditsAdded");
                sequence.Insert(0, bingoCreditsViewMoveables.Play(3, 0.1f, 0.5f, true));
                sequence.Insert(0, TweenDigits(currencyText, 0, 0.5f));
                break;
            case FbPopupView.BothCoinsAndBingoCredits:
                bothViewCoinsMoveables.gameObject.SetActive(true);
                bothViewBingoCreditsMoveables.gameObject.SetActive(true);
                PlaySoundCoinsAdded("ResultPanel.CoinsAdded");
                PlaySoundCoinsAdded("ResultPanel.BingoCreditsAdded");
                sequence.Insert(0, bothViewCoinsMoveables.Play(3, 0.1f, 0.5f, true));
                sequence.Insert(0, TweenDigits(bothViewCoinsText, 0, 0.5f));
                // Offsets the credits pair by 0.15 s so the two currencies fly one after the
                // other.
                sequence.Insert(0.15f, bothViewBingoCreditsMoveables.Play(3, 0.1f, 0.5f, true));
                sequence.Insert(0.15f, TweenDigits(bothViewBingoCreditsText, 0, 0.5f));
                break;
            default:
                break;
        }
        // Closing hangs on sequence completion, so the popup closes after the longest inserted
        // tween ends.
        sequence.OnComplete(() => { OnCloseButtonPress(); });
    }

    /// <summary>
    /// The getter parses the label when the tween starts, so "500" with to = 0 and time = 0.5
    /// counts 500 down to 0 in half a second. The label must hold a plain integer, and SwitchToView
    /// ensures this by writing int values.
    /// </summary>
    public Tween TweenDigits(Text uiText, int to, float time)
    {
        return DOTween.To(() => int.Parse(uiText.text), x => uiText.text = x.ToString(), to, time);
    }

    private void PlaySoundCoinsAdded(string key)
    {
        string pathChestsUnlockGlobal = TalreBex.LSingleton<Assets.Scripts.UI.Sound.SoundManger>.Instance.GetPath(key);
        TalreBex.LSingleton<TalreBex.AssetsManagment.AudioGlobalManager>.Instance.Audio.TryPlayEffect(pathChestsUnlockGlobal, false, true, 0f, false);
    }

    /// <summary>
    /// Both amounts positive gives the combined layout, and one positive amount gives its single
    /// layout. When neither is positive, it falls back to the combined layout, which would show "0"
    /// and "0".
    /// </summary>
    private FbPopupView CurrentView(Assets.Scripts.Game.ApiModels.Data.RewardItem reward)
    {
        if (reward.Coins > 0 && reward.BingoCredits > 0)
        {
            return FbPopupView.BothCoinsAndBingoCredits;
        }

        if (reward.Coins > 0)
        {
            return FbPopupView.CoinsOnly;
        }

        if (reward.BingoCredits > 0)
        {
            return FbPopupView.BingoCreditsOnly;
        }

        return FbPopupView.BothCoinsAndBingoCredits;
    }

    /// <summary>
    /// The single layouts share currencyText and differ only in which icon is active; the combined
    /// layout uses its own two texts.
    /// </summary>
    private void SwitchToView()
    {
        switch (currentView)
        {
            case FbPopupView.CoinsOnly:
                bothItemsViewGo.SetActive(false);
                oneItemViewGo.SetActive(true);
                coinsViewIcon.gameObject.SetActive(true);
                bingoViewCreditsIcon.gameObject.SetActive(false);
                currencyText.text = reward.Reward.Coins.ToString();
                break;
            case FbPopupView.BingoCreditsOnly:
                bothItemsViewGo.SetActive(false);
                oneItemViewGo.SetActive(true);
                coinsViewIcon.gameObject.SetActive(false);
                bingoViewCreditsIcon.gameObject.SetActive(true);
                currencyText.text = reward.Reward.BingoCredits.ToString();
                break;
            case FbPopupView.BothCoinsAndBingoCredits:
                bothItemsViewGo.SetActive(true);
                oneItemViewGo.SetActive(false);
                bothViewCoinsText.text = reward.Reward.Coins.ToString();
                bothViewBingoCreditsText.text = reward.Reward.BingoCredits.ToString();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Layouts chosen by CurrentView and acted on by SwitchToView and the collect handler.
    /// </summary>
    private enum FbPopupView
    {
        CoinsOnly,
        BingoCreditsOnly,
        BothCoinsAndBingoCredits
    }
}
