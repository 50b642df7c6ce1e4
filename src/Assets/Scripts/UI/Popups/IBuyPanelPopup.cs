/*
 * Extends the configurable popup contract with settable callbacks for a bad coins balance and a
 * bad credits balance, plus a settable RectTransform for the popup itself.
 */
using System.Diagnostics.CodeAnalysis;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popups
{
    public interface IBuyPanelPopup : IConfigurablePopup
    {
        UnityAction OnBadCoinsBalanceAction { get; set; }
        UnityAction OnBadCreditsBalanceAction { get; set; }
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        RectTransform RectTransformThis { get; set; }
    }
}
