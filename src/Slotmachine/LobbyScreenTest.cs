/*
 * Fills a scrolling list with one lobby entry per element of the controller's Lobby by cloning a
 * hidden template under the content transform. The items list tracks these clones so Remove and
 * RemoveAll can destroy them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TalreBex.UI.Canvas;
using Slotmachine.Loby;
using Slotmachine.Loby.Models;

namespace Slotmachine
{
    public class LobbyScreenTest : BaseScreen
    {
        [SerializeField]
        private LobbyItemTest templateItemGameObject;
        [SerializeField]
        private RectTransform contentRectTransform;

        private SlotmachineController slotmachineController;
        private List<LobbyItemTest> items = new List<LobbyItemTest>();

        public LobbyItemTest Create()
        {
            // Passing false keeps the template's local layout instead of its world position.
            var item = Instantiate(templateItemGameObject, contentRectTransform, false);
            // The clone must be activated because SetUp hides the template it copies.
            item.gameObject.SetActive(true);
            items.Add(item);
            return item;
        }

        public void Remove(LobbyItemTest obj)
        {
            // Items not created by this screen give -1 and are ignored.
            var index = items.IndexOf(obj);
            if (index > -1)
            {
                // An item Unity has already destroyed compares equal to null, so only its list
                // entry is dropped.
                if (obj != null)
                {
                    DestroyObject(obj.gameObject);
                }
                items.RemoveAt(index);
            }
        }

        public void RemoveAll()
        {
            for (var i = 0; i < items.Count; i++)
            {
                if (items[i] != null)
                {
                    DestroyObject(items[i].gameObject);
                }
            }
            items.Clear();
        }

        public void SetUp(SlotmachineController slotmachineController)
        {
            templateItemGameObject.gameObject.SetActive(false);
            
            this.slotmachineController = slotmachineController;
            // Clearing first stops repeated SetUp calls from duplicating rows.
            RemoveAll();
            
            for (var i = 0; i < slotmachineController.Lobby.Count; i++)
            {
                var lobbyItem = slotmachineController.Lobby[i];
                var item = Create();
                item.SetUp(slotmachineController, lobbyItem);
            }
        }
    }
}
