/*
 * Posts and cancels notifications keyed by a tag. A separate call posts a notification while the
 * app is in the background.
 */
namespace AlveLia.Core.Services
{
    /// <summary>
    /// 通知
    /// </summary>
    public interface INotificationService
    {
        void Notify(string notificationTag, string title, string msg);
        void NotifyFromBackground(string notificationTag, string title, string msg);
        void CancelNotify(string notificationTag);
    }
}
