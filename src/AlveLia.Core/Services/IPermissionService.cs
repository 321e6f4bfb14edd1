/*
 * Requests storage permission; MainViewModel calls it before opening the file picker.
 */
namespace AlveLia.Core.Services
{
    /// <summary>
    /// パーミッション要求
    /// </summary>
    public interface IPermissionService
    {
        void RequestStoragePermission();
    }
}
