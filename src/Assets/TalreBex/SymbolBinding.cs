/*
 * Declares serializable structs for sprite-drawn text: one maps a character to a sprite with X and
 * Y offsets, the other gives an X offset for a specific pair of characters.
 */
using System;

namespace TalreBex.UI
{
    [Serializable]
    public struct SymbolBinding
    {
        public char Symbol;
        public UnityEngine.Sprite Sprite;
        public float OffsetY;
        public float OffsetX;
    }

    [Serializable]
    public struct SymbolPairsOffsetX
    {
        public char SymbolA;
        public char SymbolB;
        public float OffsetX;
    }
}
