/*
 * Base type for typed reward amounts, with helpers that merge items into a list keyed by type.
 */
using System;
using System.Collections.Generic;

namespace Context
{
	public class RewardItem
	{
		public RewardItem()
		{
			
		}

		public string type
		{
			get;
			set;
		}

		public int value
		{
			get;
			set;
		}

		/// <summary>
		/// When the transform returns a list, its items are merged instead of b; a null result
		/// merges b as is.
		/// </summary>
		public static List<T> AddRewardItem<T> (List<T> a, T b, System.Func<T, List<T>> tranformFunc) where T : RewardItem
		{
			if (tranformFunc != null)
			{
				List<T> c = tranformFunc.Invoke(b);
				a = (c != null) ? ApplyRewardItems(a, c) : ApplyRewardItem(a, b);
			}
			else
			{
				a = ApplyRewardItem(a, b);
			}
			return a;
		}

		public static List<T> ApplyRewardItems<T>(List<T> a, List<T> b) where T : RewardItem
		{
			if(b != null && b.Count > 0)
			{
				for(var i = 0; i < b.Count; i++)
				{
					a = ApplyRewardItem(a, b[i]);
				}
			}
			return a;
		}

		/// <summary>
		/// A null list is created. A matching type gains the value and is removed at zero, so 5
		/// then -5 removes it. A new type adds the item object itself, so later merges change that
		/// object.
		/// </summary>
		public static List<T> ApplyRewardItem<T>(List<T> a, T item) where T : RewardItem
		{
			if(item == null)
				return a;

			if(a == null) 
				a = new List<T>();

			var findedItem = a.Find(r => 
				r.type == item.type);

			if(findedItem != null) 
			{
				findedItem.value += item.value;
				if(findedItem.value == 0) 
					a.Remove(findedItem);
			} 
			else 
			{
				a.Add(item);
			}

			return a;
		}	
	}
}
