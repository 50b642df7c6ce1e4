/*
 * On Awake, collects the Image and Text components under this object, each kind only when its
 * serialized flag is set. It appends those found on the object itself and exposes the results as
 * arrays.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GroupAnimatorHelper : MonoBehaviour 
{
	[SerializeField]
	private bool animateImage		= true;
	[SerializeField]
	private bool animateText 		= true;

	public Image[] ImageComponents
	{
		get;
		private set;
	}

	public Text[] TextComponents
	{
		get;
		private set;
	}

	private void Awake()
	{
		if (animateImage)
		{
			// GetComponentsInChildren skips inactive children by default. When a flag is off, its
			// array stays null.
			ImageComponents 				= GetComponentsInChildren<Image>();
			var componentsFromParent 		= GetComponents<Image>();

			if (componentsFromParent != null && componentsFromParent.Length > 0)
			{
				ImageComponents 			= ImageComponents.Concat(componentsFromParent).ToArray();
			}
		}
		if (animateText)
		{
			TextComponents 			= GetComponentsInChildren<Text>();
			var textsFromParent 	= GetComponents<Text>();

			if (textsFromParent != null && textsFromParent.Length > 0)
			{
				TextComponents 		= TextComponents.Concat(textsFromParent).ToArray();
			}
		}
	}
}
