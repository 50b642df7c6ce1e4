/*
 * Creates inspector panels inside a scroll view's content area and keeps a list of them.
 * InstantiateFromPrefab places a copy of the whole scroll view under a given parent and returns
 * its component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreBex.DynamicLayout
{
    public class InspectorScrollPanels : MonoBehaviour
    {
        [SerializeField]
        private GameObject inspectorPanelPrefab;

        [SerializeField]
        private RectTransform contentRectTransform;

        public List<InspectorPanel> InspectorPanels = new List<InspectorPanel>();

        public InspectorPanel AddInspectorPanel()
        {
            var obj = Object.Instantiate(inspectorPanelPrefab);
            obj.transform.SetParent(contentRectTransform, false);
            // The panel prefab must carry an InspectorPanel component; that component reference is
            // what gets stored and returned.
            var panel = obj.GetComponent<InspectorPanel>();
            InspectorPanels.Add(panel);
            return panel;
        }
        
        public static InspectorScrollPanels InstantiateFromPrefab(
            InspectorScrollPanels prefab, RectTransform rectTransform)
        {
            var panels = Object.Instantiate(prefab);
            panels.transform.SetParent(rectTransform, false);
            return panels.GetComponent<InspectorScrollPanels>();
        }
    }
}
