/*
 * Base UI component that creates an event-driven helper bound to itself in Awake and destroys it
 * in OnDestroy. Subclasses that override either method must call the base one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using TalreBex.Event;

namespace TalreBex.UI
{
    public class BaseWidget : MonoBehaviour
    {

        #region Private

        #region Member Components

        private EventDrivenComponent eventDrivenComponent;

        #endregion


        #endregion

        #region Unity events

 		protected virtual void Awake()
		{

            eventDrivenComponent = new EventDrivenComponent();
            eventDrivenComponent.Initialize(this);

			
 		}

 		protected virtual void OnDestroy()
        {
            // The null check and reset stop a repeated OnDestroy from calling Destroy twice.
            if(eventDrivenComponent != null)
            {
                eventDrivenComponent.Destroy();
                eventDrivenComponent = null;

            }
        }

 	    #endregion

    }

}
