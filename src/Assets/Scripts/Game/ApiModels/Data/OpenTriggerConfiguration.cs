/*
 * Empty class with no members, used as the type of a popup's open-trigger property.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class OpenTriggerConfiguration
    {
    }
}
