/*
 * Declares a class with no members, so only its type carries meaning.
 */
namespace Assets.Scripts.Game.EventModels
{
    public class AuthentificationChangedEvent
    {
    }
}
