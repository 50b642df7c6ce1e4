/*
 * One level reached, queued and stored by LevelController.
 */
namespace Assets.Scripts.Game
{
	public class LevelUpItem
	{
		public int Level { get; set; }
	}
}
