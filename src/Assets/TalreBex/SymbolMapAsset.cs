/*
 * Holds symbol bindings, per-pair horizontal offsets and spacing widths as public fields of a
 * Unity ScriptableObject asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreBex.UI
{
	public class SymbolMapAsset : ScriptableObject
	{
		public List<SymbolBinding> Symbols;

		public List<SymbolPairsOffsetX> SymbolPairsOffset;

		public float PreferedSpaceOffset;

		public float WhiteSpaceWidth;
	}
}
