/*
 * Configuration form of a combination chance, with the symbols as nested alias strings.
 */
namespace Slotmachine.Logic.Models {
    public class CombinationProbabilityData {
        public CombinationProbabilityData() {
        }

        public double Probability { get; set; }

        public double StackProbability { get; set; }

        public string[][] Combination { get; set; }
    }
}
