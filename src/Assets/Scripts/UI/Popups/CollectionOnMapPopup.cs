/*
 * Builds a scrollable list with one CollectionMapItem per entry in the bingo lobby configuration
 * and keeps it in step with that configuration. The first Init creates the views, and later calls
 * re-initialise the existing views in place. When the entry count has changed, every item is
 * destroyed and the list is rebuilt through Init. The content height is worked out from the item
 * count instead of being read back from the layout.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public class CollectionOnMapPopup : BasePopup
    {
        [SerializeField] private CollectionMapItem mapItemPrefab;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private RectTransform scrollContentRt;
        [SerializeField] private RectTransform layoutGroupRt;
        [SerializeField] private VerticalLayoutGroup contentVerticalLayoutGroup;

        /// <summary>
        /// Views kept in the same order as the lobby list, so index i shows lobby entry i.
        /// </summary>
        private List<CollectionMapItem> items;
        private bool inited;

        public void Init()
        {
            var lobby = GameLogic.Instance.AppFetcher.GameConfiguration.BingoLobby;

            if (inited)
            {
                UpdateViews(lobby);
                return;
            }

            CreateViews(lobby);
        }

        protected override void OnShowing()
        {
            defaultBlockerAlpha = 0.8f;
            // 1 is the top in Unity's normalized scroll position, so the list opens on its first
            // entry.
            scrollRect.verticalNormalizedPosition = 1f;
            base.OnShowing();
        }

        /// <summary>
        /// Each item counts as 120 units plus the layout spacing, so 3 entries with spacing 10 give
        /// a content height of 3 × 130 = 390. The width is kept as it was.
        /// </summary>
        private void CreateViews(List<BingoLobbyConfigItem> lobby)
        {
            var height = 0f;
            items = new List<CollectionMapItem>();
            foreach (var configItem in lobby)
            {
                var item = Instantiate(mapItemPrefab);
                item.viewRt.SetParent(scrollContentRt);
                item.viewRt.localScale = Vector3.one;
                item.Init(configItem);
                items.Add(item);
                height += 120f + contentVerticalLayoutGroup.spacing;
            }

            inited = true;
            var cur = scrollContentRt.sizeDelta.x;

            scrollContentRt.sizeDelta = new Vector2(cur, height);
        }

        private void UpdateViews(List<BingoLobbyConfigItem> lobby)
        {
            // DeleteAllItems clears inited, so the following Init takes the CreateViews branch and
            // builds the list from scratch.
            if (lobby.Count != items.Count)
            {
                DeleteAllItems();
                Init();
                return;
            }

            for (var i = 0; i < lobby.Count; i++)
                items[i].Init(lobby[i]);
        }

        private void DeleteAllItems()
        {
            foreach (var collectionMapItem in items)
                DestroyImmediate(collectionMapItem.gameObject);

            items.Clear();
            inited = false;
        }

        public void OnInfoButtonPress()
        {
            PopupsContainer.Show("Popup.CollectionInfoPoster");
        }
    }
}
