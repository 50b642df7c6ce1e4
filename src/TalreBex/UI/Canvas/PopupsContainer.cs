/*
 * Scene-wide popup container built on BaseUIContainer and reached through the static Instance.
 * OnReady lets code wait even before any container exists: it returns a static task that Start
 * completes, or the container's OnInit once one exists. Static Get and Show look up popups by key
 * or type on Instance. CloseLastPopup closes the top popup through that popup's OnCloseButton
 * setting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI.Canvas
{
    [RequireComponent(typeof(ContentSizeFitter), typeof(HorizontalLayoutGroup))]
    public class PopupsContainer : BaseUIContainer
    {
        public static PopupsContainer Instance { get; private set; }
        /// <summary>
        /// Static so that code can wait on it before the first container's Awake.
        /// </summary>
        private static TaskCompletionSource<object> Tcs = new TaskCompletionSource<object>();

        public PopupsContainer()
        {
        }

        public static Task OnReady {
            get
            {
                // Both tasks complete in Start: the instance one inside base.Start and the static
                // one right after it.
                return Instance == null ? Tcs.Task : Instance.OnInit;
            }
        }

        [UsedImplicitly]
        private void Awake()
        {
            if (Instance != this)
                Instance = this;
            else if (Instance != null)
                Instance.OnDestroy();
        }

        [UsedImplicitly]
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (Instance == this)
            {
                Instance = null;
                // The next container signals again.
                if (Tcs.Task.IsCompleted)
                    Tcs = new TaskCompletionSource<object>();
            }
        }

        [UsedImplicitly]
        private void LateUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Every Escape press shows the popup keyed "Popup.CloseApp".
                var popup = Get("Popup.CloseApp");
                popup.Show();
            }
        }

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();
            Tcs.TrySetResult(null);
        }

        public static BasePopup Get(string template)
        {
            return Instance.GetPopupByKey(template);
        }

        public static TPopup Get<TPopup>(string key) where TPopup : BasePopup
        {
            // A popup of another type gives null instead of an exception.
            return Get(key) as TPopup;
        }

        public static TPopup Get<TPopup>() where TPopup : BasePopup
        {
            return Instance.GetPopup<TPopup>();
        }

        public static Task<BasePopup> Show(string key)
        {
            return Get(key).Show();
        }

        public void CloseLastPopup()
        {
            // Shown popups move to the last sibling and hidden ones to the first, so the last
            // child is the top popup; if it is inactive, nothing is closed.
            Transform lastPopupObject = transform.GetChild(transform.childCount - 1);
            if (!lastPopupObject.gameObject.activeSelf)
                return;
            
            BasePopup popup = lastPopupObject.GetComponent<BasePopup>();
            if (popup == null)
                return;
            
            if (popup.IsClosable)
            {
                // OnCloseButton picks the handler, so closing this way records the same
                // ButtonPressed as pressing that button; other values do nothing.
                switch (popup.OnCloseButton)
                {
                    case PopupResult.Ok:
                        popup.OnOkButtonPress();
                        break;
                    case PopupResult.Close:
                        popup.OnCloseButtonPress();
                        break;
                    case PopupResult.Cancel:
                        popup.OnCancelButtonPress();
                        break;
                }
            }
                
        }

        #region Interfaces

        public BasePopup GetPopupByKey(string key)
        {
            return GetUIElement(key) as BasePopup;
        }

        public TPopup GetPopup<TPopup>() where TPopup : class
        {
            return base.GetUIElement<TPopup>();
        }

        public List<TPopup> GetPopups<TPopup>() where TPopup : BasePopup
        {
            return GetUIElements<TPopup>();
        }
        #endregion
    }
}
