/*
 * Data holder pairing an integer position with a string-keyed map of doubles named type.
 */
using System.Collections.Generic;

namespace Context.TreasureChestTypeByPosition
{
	public class ChestTypeLotteryData
	{
		public ChestTypeLotteryData ()
		{
		}

		public int position
		{
			get;
			set;
		}

		public Dictionary<string, double> type
		{
			get;
			set;
		}
	}
}
