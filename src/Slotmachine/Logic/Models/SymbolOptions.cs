/*
 * Runtime form of a symbol. It has the same fields as SymbolItemData, except that Type is an enum,
 * and it adds a Respins count.
 */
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
