/*
 * Builds a panel's content at runtime. Each Add method clones one of five prefabs assigned in the
 * Inspector and places the clone under this panel. It then records the clone in Objects and
 * returns it for the caller to fill in.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreBex.DynamicLayout
{
    public class InspectorPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject buttonPrefab;

        [SerializeField]
        private GameObject dropDownPrefab;

        [SerializeField]
        private GameObject inputPrefab;

        [SerializeField]
        private GameObject textPrefab;

        [SerializeField]
        private GameObject togglePrefab;

        /// <summary>
        /// Every control added here, in creation order; nothing in this class ever removes entries.
        /// </summary>
        public List<GameObject> Objects = new List<GameObject>();

        public GameObject AddButton()
        {
            var obj = Object.Instantiate(buttonPrefab);
            // Passing false keeps the prefab's local position, rotation and scale instead of
            // preserving its world pose when it is re-parented.
            obj.transform.SetParent(transform, false);
            Objects.Add(obj);
            return obj;
        }

        public GameObject AddDropDown()
        {
            var obj = Object.Instantiate(dropDownPrefab);
            obj.transform.SetParent(transform, false);
            Objects.Add(obj);
            return obj;
        }

        public GameObject AddInput()
        {
            var obj = Object.Instantiate(inputPrefab);
            obj.transform.SetParent(transform, false);
            Objects.Add(obj);
            return obj;
        }

        public GameObject AddText()
        {
            var obj = Object.Instantiate(textPrefab);
            obj.transform.SetParent(transform, false);
            Objects.Add(obj);
            return obj;
        }

        public GameObject AddToggle()
        {
            var obj = Object.Instantiate(togglePrefab);
            obj.transform.SetParent(transform, false);
            Objects.Add(obj);
            return obj;
        }
    }
}
