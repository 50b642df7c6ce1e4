/*
 * Popup set up from an IUIElementConfiguration. It exposes its id, type, title and template, a
 * settable appear flag, an action task and a reset.
 */
using System.Threading.Tasks;
using TalreBex;
using TalreBex.Helpers;

namespace TalreBex.UI.Canvas
{
    public interface IConfigurablePopup
    {
        Task<BoolClass> ActionTask { get;}
        string Type { get; }
        string Title { get; }
        string PopupID { get; }
        string Template { get; }

        bool IsAppear { get;  set; }

        void InititializeConfiguration(IUIElementConfiguration iuiElementConfiguration);
        void Reset();
    }
}
