/*
 * Keeps a vertical column of child elements whose number matches a serialized count, and leaves
 * creation, lookup, update and deletion to a subclass. Awake rebuilds the elements list from the
 * existing direct children through FindElement, configures the layout group and size fitter, then
 * applies the stored count. SetCount afterwards grows or shrinks the list through UpdateValue.
 * Kept elements are refreshed with UpdateElement, surplus ones are destroyed from the end, and
 * missing ones come from CreateOutput. With ExecuteInEditMode this also runs in the editor.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter))]
    public abstract class VerticalSync<TOutput> : MonoBehaviour where TOutput : Component
    {
        /// <summary>
        /// Serialized, so the last value given to SetCount is applied again in Awake on the next
        /// load.
        /// </summary>
        [SerializeField] int count;

        protected abstract TOutput CreateOutput(int index);
        protected abstract TOutput FindElement(Transform transform, int index);
        protected abstract void OnDeleteElement(TOutput output, int index);
        protected abstract void UpdateElement(TOutput output, int index);

        private readonly Dictionary<Type, Component> cache = new Dictionary<Type, Component>();
        public readonly List<TOutput> elements = new List<TOutput>();


        /// <summary>
        /// OnDeleteElement runs before the null check, so a subclass may receive a missing output.
        /// Destroy is used while playing, and DestroyImmediate in edit mode, where Unity does not
        /// allow Destroy.
        /// </summary>
        void DestroyElement(TOutput output, int index)
        {
            OnDeleteElement(output, index);
            if (output)
            {
                var go = output.gameObject;
                if (Application.isPlaying)
                    Destroy(go);
                else
                    DestroyImmediate(go);
            }
        }


        [CanBeNull]
        T Get<T>() where T : Component
        {
            var key = typeof(T);
            Component value;
            // A missing component is cached as null too, so later calls return null without
            // looking again.
            if (!cache.TryGetValue(key, out value))
            {
                value = GetComponent<T>();
                cache.Add(key, value);
            }
            return value as T;
        }

        [UsedImplicitly]
        protected virtual void Awake()
        {
            InitContainer();
            SetCount(count);
        }

        protected virtual void InitContainer()
        {
            elements.Clear();
            var childs = GetComponentsInChildren<Transform>();
            // Only direct children are read, and child i is taken as element i.
            for (var i = 0; i < transform.childCount; i++)
            {
                elements.Add(FindElement(transform.GetChild(i), i));
            }
            var vlg = Get<VerticalLayoutGroup>();
            vlg.childForceExpandHeight = false;
            vlg.childForceExpandWidth = false;
            vlg.childAlignment = TextAnchor.LowerLeft;
            var csf = Get<ContentSizeFitter>();
            csf.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }


        protected virtual void UpdateValue(int needCount)
        {
            if (elements.Count == needCount)
            {
                for (var i = 0; i < needCount; i++)
                {
                    UpdateElement(elements[i], i);
                }
                return;
            }

            if (elements.Count > needCount)
            {
                for (var i = 0; i < needCount; i++)
                {
                    UpdateElement(elements[i], i);
                }
                // Removing from the end keeps the RemoveAt indices valid. For example, 5 elements
                // with needCount 3 update 0 to 2, then destroy 4 and then 3.
                for (int i = elements.Count - 1; i >= needCount; i--)
                {
                    DestroyElement(elements[i], i);
                    elements.RemoveAt(i);
                }
            }
            else
            {
                for (var i = 0; i < elements.Count; i++)
                {
                    UpdateElement(elements[i], i);
                }
                // New elements get no UpdateElement call, so CreateOutput must set them up fully.
                for (var i = elements.Count; i < needCount; i++)
                {
                    elements.Add(CreateOutput(i));
                }
            }


        }

        public virtual void SetCount(int count)
        {
            UpdateValue(count);
            this.count = count;
        }
    }
}
