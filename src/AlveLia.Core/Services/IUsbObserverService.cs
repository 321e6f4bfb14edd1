/*
 * Watches for the USB accessory. WaitBindViewModel calls Start before RequestPermission.
 */
namespace AlveLia.Core.Services
{
    /// <summary>
    /// USB接続監視
    /// </summary>
    public interface IUsbObserverService
    {
        bool IsPermissionComplete();
        void Start();
        void Stop();
        bool RequestPermission();
    }
}
