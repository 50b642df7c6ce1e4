/*
 * Forwards a pointer click on one dimmed tutorial panel to a callback and exposes its
 * RectTransform for layout.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Lobby
{
    [ExecuteInEditMode]
    public class TutorialBackground : MonoBehaviour, IPointerClickHandler
    {
        public UnityEngine.Events.UnityAction onClickAction;
        private RectTransform rt;

        public RectTransform Rect { get { return rt; } }

        private void Start()
        {
            // Rect stays null until Start has run.
            rt = GetComponent<RectTransform>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClickAction != null)
                onClickAction.Invoke();
        }
    }
}
