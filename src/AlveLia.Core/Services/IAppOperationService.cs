/*
 * Declares app-level operations: exiting the app and reading its version name and version code.
 */
namespace AlveLia.Core.Services
{
    /// <summary>
    /// アプリケーション操作
    /// </summary>
    public interface IAppOperationService
    {
        void Exit();
        string GetVersionName();
        long GetVersionCode();
    }
}
