/*
 * A serializable button with its label, which BaseConfigurablePopup fills from one configured
 * action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    [System.Serializable]
    public class ActionRef
    {
        public Button Button;
        public Text ButtonText;
    }
}
