/*
 * Lights up the number objects of called bingo balls by polling the active round each frame and
 * catching up from the last ball shown. Init resets the count, while Show and the close click
 * toggle the panel.
 */
using Assets.Scripts;
using Bingo;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using UnityEngine;
using Assets.Scripts.UI.Sound;

public class BallsHistory : MonoBehaviour
{
	[SerializeField] private GameObject[] numbers;

	/// <summary>
	/// Count of balls shown so far; the next pass starts at this index in CalledBalls.
	/// </summary>
	private int lastBall;
	
	public void Init()
	{
		lastBall = 0;

		foreach (var ball in numbers)
		{
			ball.SetActive(false);
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void OnHideHistoryClick()
	{
		EventTrackingManager.UiInteraction("history", "close", string.Empty, gameObject, null, null, null);
		PlaySoundBingoPopupClose();
		gameObject.SetActive(false);
	}

	private void SelectBallInHistory(int number)
	{
		if (numbers == null || numbers.Length <= 0)
		{
			return;
		}

		foreach (var ball in numbers)
		{
			// Matches by object name, and lastBall rises only on a match.
			if (ball.name == number.ToString())
			{
				ball.SetActive(true);
				lastBall++;
				break;
			}
		}
	}
	
	[UsedImplicitly]
	private void Update()
	{
		var bingoIsland = GameLogic.Instance.BingoIsland;
		if (bingoIsland == null ||
			bingoIsland.ActiveBingoRound == null ||
			!bingoIsland.ActiveBingoRound.IsActive)
		{
			return;
		}
		
		var calledBalls = bingoIsland.ActiveBingoRound.CalledBalls;
		if (lastBall < calledBalls.Count)
		{
			// Unity skips Update while the panel is hidden, so when it reopens with lastBall 3 and
			// 5 balls called, this shows indices 3 and 4.
			for (var i = lastBall; i < calledBalls.Count; i++)
			{
				SelectBallInHistory(calledBalls[i].Number);
			}
		}
	}
	
	private void PlaySoundBingoPopupClose()
	{
		var sound = "BingoPopup.PopupClosed";
		var eventName = LSingleton<SoundManger>.Instance.GetPath(sound);
		LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(eventName, false, true, 0f, false);
	}
}
