/*
 * Looks up an integer bonus for an exact round count from a list of rounds and value pairs.
 */
using System.Collections.Generic;

namespace Context.AdditionalValueByRounds {
	public class AdditionalValueByRoundsData  {
		public  AdditionalValueByRoundsData() {
		}

		public int rounds { get; set; }
		public int value { get; set;}
	}
}

namespace Context.AdditionalValueByRounds {
	public static class AdditionalValueByRoundsHelper {

		/// <summary>
		/// Returns the value of the first entry whose rounds match exactly, skipping null entries.
		/// A null list, an empty list or no match gives 0. Example: with only {rounds 3, value 20},
		/// rounds 4 gives 0, because round counts are not interpolated.
		/// </summary>
		public static int GetAdditionalValue(List<AdditionalValueByRoundsData> additionalValueByRoundsOptions, int rounds) {
			if (additionalValueByRoundsOptions == null) {
				return 0;
			}
			if (additionalValueByRoundsOptions.Count == 0) {
				return 0;
			}
			for (int i = 0; i < additionalValueByRoundsOptions.Count; i++) {
				var additionalValueByRoundsOption = additionalValueByRoundsOptions[i];
				if (additionalValueByRoundsOption == null) {
					continue;
				}
				if (additionalValueByRoundsOption.rounds == rounds) {
					return additionalValueByRoundsOption.value;
				}
			}
			return 0;
		}
	}
}
