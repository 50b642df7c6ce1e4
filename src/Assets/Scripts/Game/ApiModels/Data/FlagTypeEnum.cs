/*
 * Lists flag kinds, with None at 0 so an unset field reads as None.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
	public enum FlagTypeEnum
	{
		None = 0,
		Violet = 1,
		Blue = 2
	}
}
