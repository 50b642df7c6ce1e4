/*
 * Opens the container's error popups. Each method finds a popup by interface, requires it to also
 * be a BasePopup, shows it and chains WaitHide after the show. With no such popup it returns an
 * already completed task.
 */
using System;
using System.Threading.Tasks;
using TalreBex.Event;
using SpicyPixel.Threading.Tasks;
using UnityEngine;

namespace TalreBex.UI.Canvas
{
    public static class PopupHelper
    {
        public static Task ShowErrorPopup(string text)
        {
            IErrorPopup popup = PopupsContainer.Instance.GetPopup<IErrorPopup>();
            var parentPopup = popup as BasePopup;

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (popup != null && parentPopup != null)
            {
                // The text is set before Show so it is in place when the popup appears.
                popup.SetText(text);
                return ((Task)parentPopup.Show()).OkTaskVoid(() => parentPopup.WaitHide());
            }

            return Task.FromResult<object>(null);
        }

        public static Task ShowConnectionErrorPopup(string description, AggregateException aggregateException)
        {
            IConnectionErrorPopup popup = PopupsContainer.Instance.GetPopup<IConnectionErrorPopup>();
            var parentPopup = popup as BasePopup;

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (popup != null && parentPopup != null)
            {
                // Only shows the connection popup; its text is not set here.
                return ((Task)parentPopup.Show()).OkTaskVoid(() => parentPopup.WaitHide());
            }

            return Task.FromResult<object>(null);
        }
    }
}
