/*
 * Snapshots UI objects on Add (RectTransform, anchored position, active state) so ResetPositions
 * can restore each one to that snapshot at unit scale; Remove and Clear drop snapshots.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimateObjectHelper
{
	List<AnimateObjectHelperItem> objects = new List<AnimateObjectHelperItem>();

	public AnimateObjectHelper()
	{
	}

	public void Add(GameObject newObject)
	{
		AnimateObjectHelperItem newItem = new AnimateObjectHelperItem();
		newItem.Element = newObject;
		newItem.ElementRT = newObject.GetComponent<RectTransform>();
		// The Vector2 anchored position is stored as a Vector3 with z zero and narrowed back on
		// reset; a missing RectTransform makes this read fail.
		newItem.OriginalPosition = newItem.ElementRT.anchoredPosition;
		newItem.IsVisible = newObject.activeSelf;

		objects.Add(newItem);
	}

	public void ResetPositions()
	{
		if (objects != null && objects.Count > 0)
		{
			foreach (AnimateObjectHelperItem el in objects)
			{
				el.ElementRT.localScale = new Vector3(1, 1, 1);
				el.ElementRT.anchoredPosition = el.OriginalPosition;
				el.Element.SetActive(el.IsVisible);
			}
		}
	}

	public void Remove(GameObject removedObject)
	{
		if (objects != null && objects.Count > 0)
		{
			foreach (AnimateObjectHelperItem el in objects)
			{
				if (removedObject == el.Element)
				{
					// The break is required because changing the list would throw on the next
					// foreach step; an object added twice keeps one record.
					objects.Remove(el);
					break;
				}
			}
		}
	}

	public void Clear()
	{
		if (objects != null && objects.Count > 0)
		{
			objects.Clear();
		}
	}
}

public class AnimateObjectHelperItem
{
	public GameObject Element
	{
		get;
		set;
	}

	public RectTransform ElementRT
	{
		get;
		set;
	}

	public Vector3 OriginalPosition
	{
		get;
		set;
	}

	public bool IsVisible
	{
		get;
		set;
	}
}
