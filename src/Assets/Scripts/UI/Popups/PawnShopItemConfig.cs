/*
 * Plain data holder pairing a collection spawn-probability entry with its sprite, island name and
 * bingo configuration.
 */
namespace Assets.Scripts.UI.Popups {
	using Game.ApiModels.Data;

	using UnityEngine;

	using Context.Collections;
	using TalreBex;

	public class PawnShopItemConfig {
		public CollectionsSpawnProbabilityData data;
		public Sprite sprite;
		public string islandName;
		public BingoConfigurationData bingoConfig;
	}
}
