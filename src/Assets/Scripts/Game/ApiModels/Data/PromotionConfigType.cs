/*
 * Promotion setting: a type string, minimum level, integer multiplier and an active flag.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
	public class PromotionConfigType
	{
		public PromotionConfigType()
		{

		}

		public string Type
		{
			get; set;
		}

		public int MinLevel
		{
			get; set;
		}

		public int Multiplier
		{
			get; set;
		}

		public bool IsActive
		{
			get; set;
		}
	}
}
