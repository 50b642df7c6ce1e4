/*
 * A combination given as symbol bytes, with its chance and its stack chance.
 */
namespace Slotmachine.Logic.Models {
    public class CombinationProbability {
        public CombinationProbability() {
        }

        public double Probability { get; set; }

        public byte[] Symbols { get; set; }

        public double StackProbability { get; set; }
    }
}
