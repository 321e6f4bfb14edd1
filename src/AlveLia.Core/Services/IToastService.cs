/*
 * Declares how screens show toasts, tooltips at a screen position and snackbars, where an action
 * snackbar carries an MvxMessage; views are handed over as plain objects.
 */
using MvvmCross.Plugin.Messenger;

namespace AlveLia.Core.Services
{
    /// <summary>
    /// トースト・スナックバー表示
    /// </summary>
    public interface IToastService
    {
        void Reset();
        void SetToastView(object view, object textView);
        void SetView(object view);
        void ShowTooltip(string text, int x, int y);
        void ShowToast(string info);
        void ShowSnackbar(string info);
        void ShowSnackbarAction(string info, string button, MvxMessage message);
    }
}
