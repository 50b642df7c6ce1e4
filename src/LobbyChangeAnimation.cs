/*
 * Plays the cloud curtain used when switching between the bingo and slot lobbies. The overlay is
 * moved in front, the island scroll view slides down, the clouds slide to cover the screen, and
 * the lobby switch runs. Then the scroll view flies back in from X 2000 while the clouds slide off
 * the other way. The scroll view's world position is captured on each call and restored at the
 * end, and Init runs lazily before the first transition to record the clouds' resting Y.
 */
using Assets.Scripts;
using Assets.Scripts.Game.Slot;
using Assets.Scripts.UI.Lobby;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;
using UnityEngine;

public class LobbyChangeAnimation : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake by the most recently awakened instance.
    /// </summary>
    public static LobbyChangeAnimation Instance;

    [SerializeField] private RectTransform thisRt;
    [SerializeField] private RectTransform cloudsRt;
    [SerializeField] private CloudsAnimation cloudsAnimation;
    private IslandsScroller islandsScroller;
    private RectTransform scrollRectRt;
    private float topCloudsXpos;
    private float bottomCloudsXpos;

    private void Awake()
    {
        if (Instance != this)
            Instance = this;
    }

    public void Init()
    {
        islandsScroller = IslandsScroller.Instance;
        scrollRectRt = islandsScroller.gameObject.GetComponent<RectTransform>();
        // Both values come from the clouds' anchored Y at Init time; for example, a Y of 800 gives
        // 800 and -800, slot transitions end with the clouds at the negated value and bingo
        // transitions at the original.
        this.topCloudsXpos = this.cloudsRt.anchoredPosition.y;
        this.bottomCloudsXpos = -1 * this.cloudsRt.anchoredPosition.y; 
    }

    public void GoToSlotLobbyAnimate()
    {
        if (islandsScroller == null ||
            scrollRectRt == null)
        {
            Init();
        }

        // The last sibling draws on top of its siblings in the UI hierarchy.
        this.thisRt.SetAsLastSibling();
        var cachPosScrollRect = this.scrollRectRt.position;

        PlaySoundLobbyTransition();

        this.scrollRectRt.DOMoveY(-30f, 1f);

        this.cloudsRt.DOLocalMoveY(0f, 1f).OnComplete( () =>
        {
            // The lobby switch starts only once the clouds cover the screen; the reveal tweens are
            // started from the callback passed to OkVoid.
            Slot.GoToSlotLobby()
                .UCatchError("GoToSlotLobby click")
                .OkVoid( () =>
                {
                    this.thisRt.SetAsLastSibling();
                    this.scrollRectRt.position = new Vector3(2000f, 0, 0f);
                    this.scrollRectRt.DOMove(cachPosScrollRect, 1f).OnComplete(() =>
                    {
                        
                    });
                    
                    this.cloudsRt.DOLocalMoveY(this.bottomCloudsXpos, 2f).OnComplete(() =>
                    {
                        // Snaps to the captured position at the end of the 2-second cloud move,
                        // after the 1-second return tween has finished.
                        this.scrollRectRt.position = new Vector3(cachPosScrollRect.x, cachPosScrollRect.y, cachPosScrollRect.z);
                    });
                });
        });
    }

    public void GoToBingoLobbyAnimate()
    {
        
        if (islandsScroller == null ||
            scrollRectRt == null)
        {
            Init();
        }

        this.thisRt.SetAsLastSibling();
        var cachPosScrollRect = this.scrollRectRt.position;
        // Clouds start from the bottom position so they rise into view, mirroring the slot
        // transition's exit.
        this.cloudsRt.anchoredPosition = new Vector2(0,this.bottomCloudsXpos);
        PlaySoundLobbyTransition();

        this.scrollRectRt.DOMoveY(-4f, 1f);

        this.cloudsRt.DOLocalMoveY(0f, 1f).OnComplete( () =>
        {
            this.thisRt.SetAsLastSibling();
            GameLogic.Instance.GoToLobby().OkVoid(() =>
            {
                this.thisRt.SetAsLastSibling();
                this.scrollRectRt.position = new Vector3(2000f, -30f, 0f);
                this.scrollRectRt.DOMove(cachPosScrollRect, 1f).OnComplete(() =>
                {
                    
                });
                    
                this.cloudsRt.DOLocalMoveY(this.topCloudsXpos, 2f).OnComplete(() =>
                {
                    this.scrollRectRt.position = new Vector3(cachPosScrollRect.x, cachPosScrollRect.y, cachPosScrollRect.z);
                });
            });
        });
    }

    public void TurnOnClouds()
    {
        cloudsAnimation.gameObject.SetActive(true);
    }

    public void TurnOffClouds()
    {
        cloudsAnimation.gameObject.SetActive(false);
    }

    private void PlaySoundLobbyTransition()
    {
        string clipName = "Lobby.ChangeAnimation";
        var path = LSingleton<SoundManger>.Instance.GetPath(clipName);
        LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(path);
    }
}
