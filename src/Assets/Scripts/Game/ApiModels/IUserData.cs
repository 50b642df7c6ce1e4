/*
 * Declares a contract for objects that expose a settable UserData through a single User property.
 */
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game.ApiModels
{
    public interface IUserData
    {
        UserData User { get; set; }
    }
}
