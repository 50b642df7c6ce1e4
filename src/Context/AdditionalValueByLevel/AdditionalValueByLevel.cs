/*
 * Looks up an integer bonus for an exact player level from a list of level and value pairs.
 */
using System.Collections.Generic;

namespace Context.AdditionalValueByLevel {
	public class AdditionalValueByLevelData  {
		public  AdditionalValueByLevelData() {
		}

		public int level { get; set; }
		public int value { get; set;}
	}
}

namespace Context.AdditionalValueByLevel {
	public static class AdditionalValueByLevelHelper {

		/// <summary>
		/// Returns the value of the first entry whose level matches exactly, skipping null entries.
		/// A null list, an empty list or no match gives 0. Example: with only {level 5, value 10},
		/// level 6 gives 0, because levels are not interpolated.
		/// </summary>
		public static int GetAdditionalValue(List<AdditionalValueByLevelData> additionalValueByLevelOptions, int level) {
			if (additionalValueByLevelOptions == null) {
				return 0;
			}
			if (additionalValueByLevelOptions.Count == 0) {
				return 0;
			}
			for (int i = 0; i < additionalValueByLevelOptions.Count; i++) {
				var additionalValueByLevelOption = additionalValueByLevelOptions[i];
				if (additionalValueByLevelOption == null) {
					continue;
				}
				if (additionalValueByLevelOption.level == level) {
					return additionalValueByLevelOption.value;
				}
			}
			return 0;
		}
	}
}
