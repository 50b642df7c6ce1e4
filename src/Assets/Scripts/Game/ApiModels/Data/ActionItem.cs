/*
 * Plain data holder for one button: its label, an action name and a single string parameter.
 */
namespace Assets.Scripts.Game.ApiModels.Data
{
    public class ActionItem
    {
        public string ButtonText { get; set; }
        public string ActionName { get; set; }
        public string ActionParameter { get; set; }
    }
}
