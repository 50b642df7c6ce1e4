namespace Slotmachine.Logic.Models {
    /// <summary>
    /// Describes a symbol in slotmachine.
    /// </summary>
    public class SymbolOptions {
        public string Alias { get; set; }

        public string TweenType { get; set; }

        public string AnimationType { get; set; }

        public bool Unreplaceable { get; set; }

        public int HighPayout { get; set; }

        public SymbolType Type { get; set; }

        public float Multiplier { get; set; }

        public byte Respins { get; set; }

        public NudgeType NudgeType { get; set; }
    }
}

namespace Slotmachine.Logic {
    /// <summary>
    /// The values are powers of two, while Any is -1 and matches no single bit.
    /// </summary>
    public enum SymbolType {
        Any = -1,
        Base = 0,
        Stack = 1,
        TreasureChest = 2,
        Wheel = 4,
        Vortex = 8,
        Replacer = 16,
        MirrorBase = 32
    }
}
