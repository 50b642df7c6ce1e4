using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;
using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;
using Assets.Scripts.UI.Lobby;
using Assets.Scripts.UI.Sound;
using Bingo;
using Context;
using DeltaDNA;
using TalreBex;
using TalreBex.AssetsManagment;
using AudioType = TalreBex.AssetsManagment.AudioType;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
	/// <summary>
	/// Окно ежечасного бонуса
	/// </summary>
	public class HourlyBonusPopup : BasePopup 
	{
		
		/// <summary>
		/// Время анимации
		/// </summary>
		[SerializeField]
		private float animationDuration = 0.7f;
		/// <summary>
		/// Виджет базового вида сундука
		/// </summary>
		[Header("Chest")]
		[SerializeField]
		private TreasureChestWidget chestWidget;
		/// <summary>
		/// CanvasGroup сундука в закрытом состоянии
		/// </summary>
		[SerializeField]
		private CanvasGroup treasureCanvasGroup;
		/// <summary>
		/// CanvasGroup сундука в открытом состоянии
		/// </summary>
		[SerializeField]
		private CanvasGroup chestCanvasGroup;
		/// <summary>
		/// GameObject сундука в открытом состоянии
		/// </summary>
		[SerializeField]
		private RectTransform chestGO;
		/// <summary>
		/// UI картинка с лучами сияния сундука
		/// </summary>
		[SerializeField]
		private Image treasureRay;
		/// <summary>
		/// Кнопка открыть сундук
		/// </summary>
		[Header("Buttons")]
		[SerializeField]
		private GameObject openButton;
		/// <summary>
		/// Кнопка забрать бонус
		/// </summary>
		[SerializeField]
		private GameObject collectButton;
		[SerializeField]
		private GameObject freeChestButton;
		/// <summary>
		/// Кнопка закрыть
		/// </summary>
		[SerializeField]
		private GameObject doneButton;
		/// <summary>
		/// Список с наборами наград. Нужен для преобразования контента в его обычный вид
		/// </summary>
		private List<BingoTreasureChestRewardItem> rewards;
		/// <summary>
		/// Является ли контент рекламной версией бонуса
		/// </summary>
		bool isAdReward = false;
		/// <summary>
		/// Only picks the analytics label for an ad reward; Collect clears it after each
		/// collection.
		/// </summary>
		bool isFreeChestReward = false;

		/// <inheritdoc />
		protected override System.Threading.Tasks.Task ShowAnimation()
		{
			return base.ShowAnimation();
		}

		/// <summary>
		/// Показывает информацию в виджете + устанавливает состояние попапа как "1 открытие"
		/// </summary>
		/// <param name="treasureReward"></param>
		/// <param name="adReward"></param>
		public void SetData(TreasureReward treasureReward, bool adReward = false, bool isFreeChestIcon = false)
		{
			isAdReward = adReward;
			isFreeChestReward = isFreeChestIcon;
			rewards = treasureReward.Rewards;
			chestWidget.SetData(treasureReward.TreasureChestType, rewards.CastList<IRewardItemDynamic>());
			chestWidget.Play();
			collectButton.gameObject.SetActive(false);
			doneButton.SetActive(false);
			freeChestButton.SetActive(false);
			openButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// Нажатие по открытию сундука
		/// </summary>
		public void OnOpenButtonPress()
		{
			treasureRay.DOFade(0, animationDuration);
			StartCoroutine(chestWidget.AnimateRewardsShow());
			doneButton.SetActive(false);
			freeChestButton.SetActive(false);
			openButton.gameObject.SetActive(false);
			collectButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// Нажатие на кнопку сбора
		/// </summary>
		public void OnCollectButtonPress()
		{
			StartCoroutine(Collect());
		}

		/// <summary>
		/// Нажатие на кнопку Завершить
		/// </summary>
		public void OnDoneButton()
		{
			OnOkButtonPress();
		}

		public void OnFreeChestPress()
		{
			// The popup does not wait for the ad result. A watched ad opens the ad chest, and a
			// failed or skipped ad closes the popup.
			var adTask = DeltaDNA.Singleton<AdvertisementManager>.Instance.AdTask(AdvertisementTrigger.HourlyBonus);
			adTask.OkVoid(result =>
			{
				if (result)
				{
					OnOpenButtonPress();		
				}
				else
				{
					OnOkButtonPress();
				}
			});	
		}
		
		/// <summary>
		/// Обработчик нажатия на кнопку сбора
		/// Берет купленную награду, добавляет ее в хранилище, и устанавливает состояние попапа или на бесплатную награду или 
		/// возвращается к стартовому состоянию
		/// </summary>
		IEnumerator Collect()
		{
			collectButton.gameObject.SetActive(false);
			yield return StartCoroutine(chestWidget.AnimateRewardsCollect());
			// The reward is built only after the collect animation finishes.
			RewardItem r = ContextLogic.GetRewardItemFromTreasureChest(rewards);
			// An ad chest goes to storage as a plain reward. Only the first chest is counted as
			// the hourly bonus through CollectHourlyBonus.
			if (isAdReward)
			{
				GameLogic.Instance.PlayerStorage.ApplyReward(r);
				if (isFreeChestReward)
				{
					EventTrackingManager.Reward(r, "TreasureChest RV");
				}
				else
				{
					EventTrackingManager.Reward(r, "HourlyBonus RV");	
				}
			}
			else
			{
				GameLogic.Instance.PlayerStorage.CollectHourlyBonus(r);
			}
			
			// A second, ad chest is offered only after the free one and only when an ad is ready.
			// After the ad chest the popup always closes, so at most two chests are given per
			// showing.
			if (!isAdReward && AdvertisementManager.Instance.IsAdAvailable(AdvertisementTrigger.HourlyBonus))
			{
				SetAdChest();
			}
			else
			{
				OnOkButtonPress();
			}
			isFreeChestReward = false;
		}

		/// <summary>
		/// Устанавливает состояние попапа в положение бесплатной награды
		/// </summary>
		private void SetAdChest()
		{
			isAdReward = true;
			// Frees the first chest's resources before loading the new one into the same widget.
			chestWidget.FreeDynamicResources();
			TreasureReward reward = HourlyBonusRewardHelper.Instance.GetReward();
			rewards = reward.Rewards;
			chestWidget.SetData(reward.TreasureChestType, rewards.CastList<IRewardItemDynamic>());
			chestWidget.Play();
			collectButton.gameObject.SetActive(false);
			openButton.gameObject.SetActive(false);
			doneButton.SetActive(true);
			freeChestButton.SetActive(true);
		}

		protected override void OnHided()
		{
			base.OnHided();
			chestWidget.FreeDynamicResources();
		}

		protected override void OnShowing()
		{
			// Halves the background music while the popup is open; OnHiding brings it back to full
			// volume.
			LSingleton<AudioGlobalManager>.Instance.SetLocalVolumeValue(AudioType.Background, 0.5f);
			base.OnShowing();
		}

		protected override void OnHiding()
		{
			LSingleton<AudioGlobalManager>.Instance.SetLocalVolumeValue(AudioType.Background, 1.0f);
			base.OnHiding();
		}
	}
}
