using System.Collections.Generic;
using UnityEngine;

namespace Assets.TalreBex
{
	/// <summary>
	/// Character map and spacing data for a font.
	/// </summary>
	public class SymbolMapAsset : ScriptableObject
	{
		public List<SymbolBinding> Symbols;

		public List<SymbolPairsOffsetX> SymbolPairsOffset;

		public float PreferedSpaceOffset;

		public float WhiteSpaceWidth;
	}
}
