/*
 * Holds an anchored position and local scale for placing one pawn-shop card.
 */
namespace Assets.Scripts.UI.Popups {
	using UnityEngine;

	public class PawnShopItemPositionAndScale {
		public Vector2 pos;
		public Vector3 scale;
	}
}
