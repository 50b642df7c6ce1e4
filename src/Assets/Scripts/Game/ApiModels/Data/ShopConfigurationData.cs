/*
 * Shop configuration type; it declares no properties.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class ShopConfigurationData
    {
        public ShopConfigurationData()
        {
		}
    }
}
