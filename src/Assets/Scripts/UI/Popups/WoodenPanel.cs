using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Sound;
using Context.Collections;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.UI.Popups
{
	/// <summary>
	/// Layout панельки бонусов.
	/// </summary>
	public class WoodenPanel : MonoBehaviour
	{
		/// <summary>
		/// Анимация открытия панели.
		/// </summary>
		[Header("Timing")]
		[SerializeField]
		private float animationTime = 0.5f;

		/// <summary>
		/// Панелька бустеров.
		/// </summary>
		[Header("Tabs")]
		[SerializeField]
		private RectTransform boosterTab;

		/// <summary>
		/// Панелька коллекций.
		/// </summary>
		[SerializeField]
		private RectTransform collectionTab;

		/// <summary>
		/// Виджет отображения выданных коллекций.
		/// </summary>
		[Header("Collection")]
		[SerializeField]
		private CollectionWidget collectionWidget;

		/// <summary>
		/// Наборы коллекций, выданных данным игроком в этом раунде.
		/// </summary>
		private List<CollectionUserType> collectedCollections;

		/// <summary>
		/// Список с системными данными по выданным коллекциям.
		/// </summary>
		private List<CollectionsSpawnProbabilityData> collectionsSet;

		/// <summary>
		/// Выставить данные по этой панели.
		/// </summary>
		/// <param name="collectedCollections"></param>
		/// <param name="collectionsSet"></param>
		public void SetReward(List<CollectionUserType> collectedCollections, List<CollectionsSpawnProbabilityData> collectionsSet)
		{
			this.collectedCollections = collectedCollections;
			this.collectionsSet = collectionsSet;

			// The widget gets the full set at once; collectedCollections is only used later by
			// ShowCollectionsTab.
			this.collectionWidget.Init(collectionsSet);
		}

		public Sequence ShowCollectionsTab()
		{
			Sequence seq = DOTween.Sequence();

			// 500 is the hidden position above the panel, which the slide-in starts from and
			// HideAllTabs returns to.
			collectionTab.anchoredPosition = new Vector2(0, 500);
			collectionTab.gameObject.SetActive(true);

			seq.AppendCallback(() => { PlaySoundCollectionTabAppear(); });

			seq.Append(this.collectionTab.DOAnchorPosY(0, this.animationTime));

			// With null or empty rewards, the tab only slides in and no item animation is
			// appended.
			if (this.collectedCollections != null && this.collectedCollections.Count > 0)
			{
				seq.Append(this.collectionWidget.AnimateReward(this.collectedCollections));
			}

			return seq;
		}

		public void AnimateCollectionItem(string key, int count)
		{
			// A hidden tab skips the request, so animations are not played on an inactive widget.
			if (this.collectionTab.gameObject.activeInHierarchy)
				this.collectionWidget.AnimateItemByKey(key, count);
		}

		/// <summary>
		/// Поднять панельку бустеров.
		/// </summary>
		/// <returns></returns>
		public Tweener ShowBoostersTab()
		{
			// Resets the tab to the hidden position each time, so repeated calls always slide in
			// from the top.
			this.boosterTab.anchoredPosition = new Vector2(0, 500);
			this.boosterTab.gameObject.SetActive(true);

			return this.boosterTab.DOAnchorPosY(0, this.animationTime);
		}

		/// <summary>
		/// Puts both tabs at the hidden state and moves the whole panel to -660, below the view;
		/// this must run before the Show methods.
		/// </summary>
		public void SetStartPosition()
		{
			this.boosterTab.gameObject.SetActive(false);
			this.boosterTab.anchoredPosition = new Vector2(0, 500);
			this.collectionTab.gameObject.SetActive(false);
			this.collectionTab.anchoredPosition = new Vector2(0, 500);
			GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -660);
		}

		/// <summary>
		/// Спрятать всю открытую панель.
		/// </summary>
		public Sequence HideAllTabs()
		{
			Sequence seq = DOTween.Sequence();
			// Only tabs that are currently visible are animated. Visible tabs slide out one after
			// another, not together, and the sequence is empty when none is visible.
			if (boosterTab.gameObject.activeInHierarchy)
			{
				seq.Append(boosterTab.DOAnchorPosY(500, animationTime));
				seq.AppendCallback(() => boosterTab.gameObject.SetActive(false));
			}

			if (collectionTab.gameObject.activeInHierarchy)
			{
				seq.Append(collectionTab.DOAnchorPosY(500, animationTime));
				seq.AppendCallback(() => collectionTab.gameObject.SetActive(false));
			}

			return seq;
		}

		/// <summary>
		/// Получить объект отображения панели.
		/// </summary>
		/// <param name="tab"></param>
		/// <returns></returns>
		private RectTransform GetTab(WoodenPanelTab tab)
		{
			return tab == WoodenPanelTab.Boosters ? boosterTab : collectionTab;
		}

		private void PlaySoundCollectionTabAppear()
		{
			var key = "ResultPanel.CollectionsPanelAppear";

			var path = SoundManger.Instance.GetPath(key);
			if (path == null)
				return;

			TalreBex.AssetsManagment.AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0, false);
		}
	}
}
