/*
 * Base for lobby entries, each initialized from an untyped data object.
 */
using TalreBex;
using TalreBex.UI;
using UnityEngine;

namespace Assets.Scripts.UI.Lobby
{
    public abstract class LobbyItem : MonoBehaviour
    {
        public abstract void Init(object data);
    }
}
