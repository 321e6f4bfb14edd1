/*
 * Shows and closes the printer error screen for an ErrorInfo, and reports whether the help screen
 * or a help detail screen is showing.
 */
using AlveLia.Core.Models;

namespace AlveLia.Core.Services
{
    /// <summary>
    /// プリンターエラー画面の管理
    /// </summary>
    public interface IErrorManagementService
    {
        void ShowErrorDisplay(ErrorInfo errInfo);
        void CloseErrorDisplay();
        bool IsHelpFragment();
        bool IsHelpDetailFragment();
    }
}
