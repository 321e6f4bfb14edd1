/*
 * Waiting screen for the printer connection. On the first appearance it subscribes to USB
 * messages, starts the observer and requests permission. It shows the connect error if permission
 * is refused, and moves to ReadyViewModel if already connected. Later appearances only try a
 * direct connect.
 */
using AlveLia.Core.Messages;
using AlveLia.Core.Services;

namespace AlveLia.Core.ViewModels.Print
{
    /// <summary>
    /// 接続中: USB監視を始めて許可を求め、接続でReadyへ
    /// </summary>
    public class WaitBindViewModel : BaseViewModel
    {
        bool started;

        public override void ViewAppeared()
        {
            // The started flag keeps the subscription and the observer start to once per view
            // model.
            if (started)
            {
                // バックグラウンド中に許可されたアクセサリはここで接続する
                if (!Get<IUsbService>().IsConnected() && Get<IUsbService>().Connect())
                {
                    Nav.Navigate<ReadyViewModel>();
                }
                return;
            }
            started = true;
            On<UsbMessage>(m =>
            {
                if (m.IsConnected)
                {
                    Nav.Navigate<ReadyViewModel>();
                }
            });
            var observer = Get<IUsbObserverService>();
            observer.Start();
            if (!observer.RequestPermission())
            {
                ShowConnectError();
            }
            else if (Get<IUsbService>().IsConnected())
            {
                Nav.Navigate<ReadyViewModel>();
            }
        }
    }

    /// <summary>
    /// 接続完了: ホームへ
    /// </summary>
    public class ReadyViewModel : BaseViewModel
    {
    }
}
