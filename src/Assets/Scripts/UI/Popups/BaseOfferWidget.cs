/*
 * Base for the offer widgets of a configurable popup. Init receives an offer, or null for an
 * unused widget, plus a click callback, and does nothing here.
 */
using System;
using Assets.Scripts.Game.ApiModels.Data;
using UnityEngine;

namespace Assets.Scripts.UI.Popups
{
    public class BaseOfferWidget : MonoBehaviour
    {
        public virtual void Init(OfferItemConfiguration offer, Action closeAction)
        {
        }
    }
}
