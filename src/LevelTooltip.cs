/*
 * Empty component with only a blank constructor.
 */
using UnityEngine;

public class LevelTooltip : MonoBehaviour
{
	public LevelTooltip()
	{
	}
}
