/*
 * One combination given as symbol bytes.
 */
namespace Slotmachine.Logic.Models {
    public class RiggedCombination {
        public RiggedCombination() {
        }

        public byte[] Symbols { get; set; }
    }
}
