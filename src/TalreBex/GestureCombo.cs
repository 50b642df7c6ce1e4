using System.Collections.Generic;
using TalreBex.UI.Sprite;
using UnityEngine;

namespace TalreBex
{
    /// <summary>
    /// A secret sequence of swipes. Init puts a recorder on an object, which notes the swipes made
    /// on the screen while that object is active; IsMatch tells whether the last swipes noted
    /// fit the items in order, each within its length and duration and starting within its time
    /// from the end of the one before. A match is used up: the noted swipes are dropped.
    /// </summary>
    public class GestureCombo
    {
        private readonly List<GestureItem> items;
        private readonly List<GestureEventInfo> gestures = new List<GestureEventInfo>();
        private Recorder recorder;

        public GestureCombo(List<GestureItem> items)
        {
            this.items = items;
        }

        /// <summary>
        /// Lengths in pixels, durations in milliseconds. Direction Any, the only kind there is,
        /// fits every swipe.
        /// </summary>
        public class GestureItem
        {
            public GestureEventInfo.EGestureType Direction;
            public int LengthMin;
            public int LengthMax;
            public int DurationMin;
            public int DurationMax;
            public int DurationFromPreviousMin;
            public int DurationFromPreviousMax;
        }

        public void Init(GameObject target)
        {
            if (recorder == null || recorder.gameObject != target)
            {
                recorder = target.AddComponent<Recorder>();
                recorder.Combo = this;
            }
        }

        public bool IsMatch
        {
            get
            {
                if (gestures.Count < items.Count)
                {
                    return false;
                }
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    var gesture = gestures[i];
                    var duration = (gesture.EndTime - gesture.StartTime) * 1000;
                    if (gesture.Length < item.LengthMin || gesture.Length > item.LengthMax
                        || duration < item.DurationMin || duration > item.DurationMax)
                    {
                        return false;
                    }
                    if (i > 0)
                    {
                        var fromPrevious = (gesture.StartTime - gestures[i - 1].EndTime) * 1000;
                        if (fromPrevious < item.DurationFromPreviousMin || fromPrevious > item.DurationFromPreviousMax)
                        {
                            return false;
                        }
                    }
                }
                gestures.Clear();
                return true;
            }
        }

        /// <summary>
        /// Keeps only as many swipes as the combo has items.
        /// </summary>
        private void Add(GestureEventInfo gesture)
        {
            gestures.Add(gesture);
            if (gestures.Count > items.Count)
            {
                gestures.RemoveAt(0);
            }
        }

        /// <summary>
        /// Notes the first finger's swipes.
        /// </summary>
        private class Recorder : MonoBehaviour
        {
            public GestureCombo Combo;
            private Vector2 startPosition;
            private float startTime;

            private void Update()
            {
                if (Input.touches.Length == 0)
                {
                    return;
                }
                var touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    startPosition = touch.position;
                    startTime = Time.time;
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    Combo.Add(new GestureEventInfo
                    {
                        Length = Vector2.Distance(startPosition, touch.position),
                        StartTime = startTime,
                        EndTime = Time.time
                    });
                }
            }
        }
    }
}
