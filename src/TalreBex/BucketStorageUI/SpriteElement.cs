/*
 * One sprite assignment for BucketSpriteElement: the bucket item and border to load, and the Image
 * or Button state that receives it.
 */
using UnityEngine;

namespace TalreBex.BucketStorageUI
{
	[System.Serializable]
	public class SpriteElement
	{
		public enum TargetType
		{
			Image = 1,
			ButtonPressedState = 2,
			ButtomHighlightedState = 3,
			ButtomDisabledState = 4
		}
		public SpriteElement.TargetType Target;
		public string BucketName;
		public string ItemName;
		public Vector4 Border = Vector4.zero;
	}
}
