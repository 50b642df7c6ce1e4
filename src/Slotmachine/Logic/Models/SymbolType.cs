/*
 * Behaviour categories for reel symbols: one normal kind and several wild variants, numbered 0 to
 * 7.
 */
namespace Slotmachine.Logic.Models
{
    public enum SymbolType
    {
        Normal = 0,
        RegularWild = 1,
        MltiplierWild = 2,
        SpinTillLoseWild = 3,
        MultiplierRespinWild = 4,
        MysteriousMultiplierWithRespin = 5,
        StackMultiplierWild = 6,
        ExpandingWild = 7
    }
}
