/*
 * Writes bucket sprites to this GameObject's Image or to its Button's pressed, highlighted or
 * disabled sprite state, one target per entry in Elements. UpdateSprites resolves each element's
 * sprite through BucketStorageManager and assigns it by TargetType. Init first fetches the needed
 * component lazily and switches the Button to SpriteSwap, so that the state sprites are actually
 * displayed.
 */
using UnityEngine;
using UnityEngine.UI;
using TalreBex.Storage;

namespace TalreBex.BucketStorageUI
{
	public class BucketSpriteElement : MonoBehaviour
	{
		public SpriteElement[] Elements;

		private Image image;
		private Button button;

		public void Init(SpriteElement elem)
		{
			switch (elem.Target)
			{
				case SpriteElement.TargetType.Image:
					if (image == null)
					{
						image = GetComponent<Image>();
					}
					break;
				case SpriteElement.TargetType.ButtonPressedState:
				case SpriteElement.TargetType.ButtomHighlightedState:
				case SpriteElement.TargetType.ButtomDisabledState:
					if (button == null)
					{
						button = GetComponent<Button>();
					}
					// The state sprites have no visible effect unless the Button uses SpriteSwap
					// transitions.
					if (button.transition != Selectable.Transition.SpriteSwap)
					{
						button.transition = Selectable.Transition.SpriteSwap;
					}
					break;
			}
		}

		public void UpdateSprites()
		{
			foreach (var elem in Elements)
			{
				Init(elem);
				// An unresolved item yields null, which is still assigned and clears that target.
				Sprite sprite = BucketStorageManager.Instance.GetSprite(elem.ItemName, elem.BucketName, elem.Border);
				switch (elem.Target)
				{
					case SpriteElement.TargetType.Image:
						image.sprite = sprite;
						break;
					case SpriteElement.TargetType.ButtonPressedState:
						// spriteState is a struct, so it is copied, changed and assigned back;
						// assigning button.spriteState.pressedSprite directly would not compile.
						var pressedSpriteState = button.spriteState;
						pressedSpriteState.pressedSprite = sprite;
						button.spriteState = pressedSpriteState;
						break;
					case SpriteElement.TargetType.ButtomHighlightedState:
						var highlightedSpriteState = button.spriteState;
						highlightedSpriteState.highlightedSprite = sprite;
						button.spriteState = highlightedSpriteState;
						break;
					case SpriteElement.TargetType.ButtomDisabledState:
						var disabledSpriteState = button.spriteState;
						disabledSpriteState.disabledSprite = sprite;
						button.spriteState = disabledSpriteState;
						break;
				}
			}
		}
	}
}
