/*
 * Keeps a rotating strip of quick-access icons in the lobby in step with the popup instances that
 * ask for a fast link button. Every frame, Update calls CheckState, which creates a container
 * object under this panel on first use. CheckState then removes buttons whose popup no longer
 * wants a fast link, creates buttons for popups that lack one, and refreshes each matched button.
 * SwitchFastIcons rotates the container's children: the last child moves to the front and fades in
 * while the visible ones fade out, so the icons take turns being shown. A rotation happens every
 * few seconds and also whenever a button is added or removed, and lastSwitchIconsTime serves as
 * the shared timer for both.
 */
namespace Assets.Scripts.UI
{
    using Game;
    using Game.Popups;
    using Game.ApiModels.Data;
    using TalreBex.UI.Canvas;
    using UnityEngine;
    using UI.Popups;
    using TalreBex.UI;
    using JetBrains.Annotations;
    using TalreBex.Helpers;
    using DG.Tweening;

    public class LobbyFastPanel : MonoBehaviour
    {
        /// <summary>
        /// Candidate prefabs; InstatiateElement takes the first one that has an IFastLobbyButton
        /// component.
        /// </summary>
        [SerializeField] GameObject[] prefabs;
        /// <summary>
        /// Rebuilt on each CheckState call from all child components, inactive ones included, so it
        /// is a snapshot of the buttons present at that moment.
        /// </summary>
        private IFastLobbyButton[] fastLobbyButtons;


        /// <summary>
        /// Container for created icons, made on the first CheckState call; SwitchFastIcons and
        /// FixActiveWidgets treat its child order as the rotation order.
        /// </summary>
        private GameObject parentGo;
        private RectTransform parentGoRt;

        /// <summary>
        /// Rotation interval in seconds, compared against the TimeSyncer seconds timestamp. Every
        /// SwitchFastIcons call updates lastSwitchIconsTime, so a switch caused by adding or
        /// removing a button also restarts the interval.
        /// </summary>
        int secondsBetweenIconsSwitch = 5;
        int lastSwitchIconsTime;
        int activeElementIndex;
        Sequence fastIconsSequence;

        public void CheckState()
        {
            // The rate-us button is rechecked on every call, with false passed in.
            var r = GetComponentInChildren<RateUsButton>(true);
            if (r)
            {
                r.CheckRateUsButton(false);
            }

            // Created once; unit scale and a zero anchored position keep the container centred on
            // the panel.
            if (parentGo == null)
            {
                parentGo = new GameObject("FastLobbyIconsParent");
                parentGoRt = parentGo.AddComponent<RectTransform>();
                parentGoRt.SetParent(gameObject.transform);
                parentGoRt.localScale = new Vector3(1f, 1f, 1f);
                parentGoRt.anchoredPosition = Vector2.zero;
            }

            fastLobbyButtons = GetComponentsInChildren<IFastLobbyButton>(true);
            for (int i = 0; i < fastLobbyButtons.Length; i++)
            {
                var b = fastLobbyButtons[i];
                // A button whose popup no longer has a fast link is destroyed at once, so it stops
                // being a child before SwitchFastIcons reorders the container. If it was the shown
                // icon, the rotation advances so that another icon takes its place.
                if (!b.PopupInstance.IsHasFastLinkButton())
                {
                    var isActive = ((MonoBehaviour)b).gameObject.activeSelf;
                    DestroyImmediate(((MonoBehaviour)b).gameObject);
                    if (isActive)
                    {
                        SwitchFastIcons();
                    }
                }
            }

            // Example: with a 5-second interval and the last switch at 100, a timestamp of 106
            // switches but 105 does not, because the test is strictly greater.
            if (GameApp.TimeSyncer.SecondsTimeStamp() > lastSwitchIconsTime + secondsBetweenIconsSwitch)
            {
                SwitchFastIcons();
            }
            // Each popup wanting a fast link is matched to an existing button by its
            // PopupInstance; when no match is found, a new button is created.
            foreach (var pi in GameLogic.Instance.PopupsManager.PopupInstances)
            {
                if (pi.IsHasFastLinkButton())
                {
                    var pInstance = pi;
                    var flb = fastLobbyButtons.FindElement(el => el.PopupInstance == pInstance);
                    if (flb == null)
                    {
                        // The new icon is parented to the container first, then FixActiveWidgets
                        // resets visibility and SwitchFastIcons rotates, and only after that does
                        // Init bind it to the popup.
                        flb = InstatiateElement(pi.Config);
                        FixActiveWidgets();
                        SwitchFastIcons();
                        if (flb != null)
                        {
                            flb.Init(pi);
                        }
                    }
                    // Every matched or newly created button is refreshed on each call.
                    if (flb != null)
                    {
                        flb.UpdateState();
                    }

                }
            }
        }

        [UsedImplicitly]
        void Update()
        {
            CheckState();
        }

        /// <summary>
        /// Rotates the icon container by one. The last child moves to index 0 and becomes the icon
        /// to show; each other active child fades out over 0.25 s, after which the front icon is
        /// activated and faded in over 0.25 s. Example: with children A, B, C and A visible, C
        /// moves to the front giving C, A, B; A then fades out and C fades in.
        /// </summary>
        void SwitchFastIcons()
        {
            lastSwitchIconsTime = GameApp.TimeSyncer.SecondsTimeStamp();
            if (parentGo && parentGo.transform.childCount > 1)
            {
                var mustBeActive = parentGo.transform.GetChild(parentGo.transform.childCount - 1);
                mustBeActive.SetAsFirstSibling();
                var anyActive = false;

                // Starts at 1 to skip the icon just moved to the front.
                for (int i = 1; i < parentGo.transform.childCount; i++)
                {
                    var goToTurnOff = parentGo.transform.GetChild(i).gameObject;
                    // Inactive siblings are skipped; only visible ones are faded out.
                    if (goToTurnOff.activeSelf == false)
                    {
                        continue;
                    }
                    anyActive = true;

                    // Turn Off
                    var imageOff = goToTurnOff.GetComponent<FastPopupIconWidget>().GetImage();

                    // Turn On
                    var image = mustBeActive.GetComponent<FastPopupIconWidget>().GetImage();
                    // The incoming image starts fully transparent so that its later fade to 1 is
                    // visible.
                    image.color = new Color(1f, 1f, 1f, 0f);

                    imageOff.DOFade(0f, 0.25f).OnComplete(() =>
                    {
                        // The outgoing image's alpha is restored once it is hidden, so it shows at
                        // full opacity when its turn comes again.
                        imageOff.color = Color.white;
                        mustBeActive.gameObject.SetActive(true);
                        goToTurnOff.SetActive(false);

                        image.DOFade(1f, 0.25f).OnComplete(() =>
                        {
                            image.color = Color.white;
                        });
                    });

                }
                // If no icon was visible, the new front icon is shown at full opacity at once.
                if (!anyActive && !mustBeActive.gameObject.activeSelf)
                {
                    mustBeActive.gameObject.SetActive(true);
                    mustBeActive.GetComponent<FastPopupIconWidget>().GetImage().color = Color.white;
                }
            }
            // A lone icon never rotates, so here it is only switched on if hidden. This check
            // reads parentGo without a guard, so the container must already exist when this method
            // is called.
            if (parentGo.transform.childCount == 1 && parentGo.transform.GetChild(0).gameObject.activeSelf == false)
            {
                var goToTurnOn = parentGo.transform.GetChild(0).gameObject;
                goToTurnOn.SetActive(true);
                var imageOff = goToTurnOn.GetComponent<FastPopupIconWidget>().GetImage();
                imageOff.color = Color.white;
            }
        }

        /// <summary>
        /// With more than two icons, forces only the first child to be active and hides all the
        /// others, so the following SwitchFastIcons starts from a single visible icon. With one or
        /// two children it does nothing.
        /// </summary>
        private void FixActiveWidgets()
        {
            if (parentGo.transform.childCount > 2)
            {
                parentGo.transform.GetChild(0).gameObject.SetActive(true);
                for (int i = 1; i < parentGo.transform.childCount; i++)
                {
                    parentGo.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Instantiates the first qualifying prefab and parents it to the icon container with unit
        /// scale and a zero anchored position. Returns null when no prefab has the component, and
        /// CheckState then skips Init and UpdateState.
        /// </summary>
        IFastLobbyButton InstatiateElement(PopupConfiguration config)
        {
            var prefab = prefabs.FindElement(go =>
            {
                var fl = go.GetComponent<IFastLobbyButton>();
                return fl != null;
            });
            if (prefab != null)
            {
                var instatiatedGo = Instantiate(prefab);
                var fb = instatiatedGo.GetComponent<IFastLobbyButton>();
                instatiatedGo.transform.SetParent(parentGo.transform);
                instatiatedGo.transform.localScale = new Vector3(1f, 1f, 1f);
                instatiatedGo.gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

                return fb;
            }
            return null;
        }

        public void Hide()
        {

        }
    }
}
