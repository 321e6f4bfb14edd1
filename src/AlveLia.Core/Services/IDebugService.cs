/*
 * Declares a debug hook that shows a short toast text.
 */
namespace AlveLia.Core.Services
{
    /// <summary>
    /// デバッグ用
    /// </summary>
    public interface IDebugService
    {
        void ToastMessage(string msg);
    }
}
