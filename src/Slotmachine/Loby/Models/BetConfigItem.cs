/*
 * A bet value plus the lowest balance that allows it as default.
 */
namespace Slotmachine.Loby.Models
{
    public class BetConfigItem
    {
        public int Value { get; set; }

        public int BankrollBegin { get; set; }
    }
}
