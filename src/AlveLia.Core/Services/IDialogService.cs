/*
 * Declares the native dialogs the view models open. No call returns the user's choice: callers
 * subscribe for a DialogCompleteMessage, DialogTextEditMessage or ButtonDialogMessage before
 * showing the dialog.
 */
using AlveLia.Core.Messages;
using AlveLia.Core.Models;

namespace AlveLia.Core.Services
{
    /// <summary>
    /// ネイティブのダイアログ表示
    /// </summary>
    public interface IDialogService
    {
        void ShowSingleChoiceDialog(string title, string ok, string cancel, string[] items, int selectIndex, DialogId id);
        void ShowTextEditDialog(string dialogTitle, string text, int maxWordCount, DialogTextEditMessage message);
        void ShowFragmentDialog(ReadyPrintParam param);
        void ShowConfirmAdministratorDialog();
        void ShowButtonDialog(string title, string messag, string leftButtonText, string rightButtonText, DialogModel.DialogType dialogType);
    }
}
