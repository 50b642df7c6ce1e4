/*
 * Keeps a time-ordered list of integer deltas together with their running totals, so the
 * accumulated value at a moment can be read back. Add inserts in time order and raises the totals
 * of later entries; AtTime and Next locate entries around a time through GetIndexAtTime; PressesAt
 * drops older entries while keeping the totals consistent.
 */
using System.Collections.Generic;

namespace Slotmachine.Tournament.Logic
{
    public class HistoMap
    {
        private List<Item> items = new List<Item>();

        public IEnumerable<Item> Items
        {
            get { return items; }
        }

        public Item Last
        {
            get
            {
                if (items == null)
                {
                    return Item.Empty;
                }
                if (items.Count == 0)
                {
                    return Item.Empty;
                }
                return items[items.Count - 1];
            }
        }

        public void Add(double time, int delta)
        {
            if (items == null)
            {
                items = new List<Item>();
            }
            if (items.Count == 0)
            {
                items.Add(new Item(time, delta, delta));
                return;
            }
            // A new entry goes before the first entry with a strictly greater T, so it lands after
            // entries with the same time. Its total is the preceding total (that entry's S minus
            // its D) plus the delta, and every later entry gains the delta. Example:
            // (t1,d5,s5),(t3,d2,s7) then Add(2,4) inserts (2,4,9) and raises the last total to 11.
            bool inserted = false;
            for (int i = 0; i < items.Count; i++)
            {
                if (inserted)
                {
                    items[i].S += delta;
                }
                else if (items[i].T > time)
                {
                    int sum = items[i].S - items[i].D + delta;
                    items.Insert(i, new Item(time, delta, sum));
                    inserted = true;
                }
            }
            if (!inserted)
            {
                int sum = items[items.Count - 1].S + delta;
                items.Add(new Item(time, delta, sum));
            }
        }

        /// <summary>
        /// Returns the index of the last entry whose T is at or before the time, or -1 if the time
        /// precedes the first entry; for times 1, 3, 5 a query at 4 gives 1.
        /// </summary>
        private int GetIndexAtTime(double time)
        {
            if (items == null)
            {
                return -1;
            }
            int count = items.Count;
            if (count == 0)
            {
                return -1;
            }
            if (time < items[0].T)
            {
                return -1;
            }
            if (items[count - 1].T <= time)
            {
                return count - 1;
            }
            int index = 0;
            for (int i = 0; i < count; i++)
            {
                if (time < items[i].T)
                {
                    index = i - 1;
                    break;
                }
            }
            return index;
        }

        public Item AtTime(double time)
        {
            if (items == null)
            {
                return Item.Empty;
            }
            if (items.Count == 0)
            {
                return Item.Empty;
            }
            int index = GetIndexAtTime(time);
            if (index == -1)
            {
                return Item.Empty;
            }
            return items[index];
        }

        public Item Next(double time)
        {
            if (items == null)
            {
                return Item.Empty;
            }
            if (items.Count == 0)
            {
                return Item.Empty;
            }
            int index = GetIndexAtTime(time);
            // With index -1 this returns the first entry; at the last entry it returns null rather
            // than Item.Empty.
            if (index < items.Count - 1)
            {
                return items[index + 1];
            }
            return null;
        }

        public void PressesAt(double time)
        {
            if (items == null)
            {
                return;
            }
            if (items.Count == 0)
            {
                return;
            }
            int index = GetIndexAtTime(time);
            if (index == -1)
            {
                return;
            }
            if (index == 0)
            {
                return;
            }
            // Entries before the one in effect are removed; copying its total into D keeps S minus
            // D equal to the preceding total, which is now zero.
            items.RemoveRange(0, index);
            if (items.Count > 0)
            {
                items[0].D = items[0].S;
            }
        }

        public class Item
        {
            public Item(double t, int d, int s)
            {
                T = t;
                S = s;
                D = d;
            }

            public Item()
            {
            }

            public double T { get; protected internal set; }

            public int S { get; protected internal set; }

            public int D { get; protected internal set; }

            public static Item Empty
            {
                // Each read builds a new zeroed item.
                get { return new Item(); }
            }
        }
    }
}
