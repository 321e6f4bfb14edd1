/*
 * Listens for the USB permission result, accessory detach and power-disconnect broadcasts, and
 * keeps three static flags that decide whether a permission request may be made. Start registers a
 * single receiver for all three actions and Stop unregisters it. RequestPermission asks the system
 * for access to the first attached accessory and marks the request as pending. The receiver reacts
 * by connecting or disconnecting IUsbService, updating the flags and publishing a UsbMessage
 * through the MvvmCross messenger on a background task. Because the receiver and flags are static,
 * every instance of the service shares them.
 */
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Services;
using System.Threading.Tasks;

namespace AlveLia.Droid.Services
{
    class UsbObserverService : IUsbObserverService
    {
        // USB拡張Androidアプリケーション間インテント名
        const string ActionUsbPermission = ".USB_PERMISSION";
        /// <summary>
        /// Android's standard broadcast action for removal of external power.
        /// </summary>
        const string ActionUsbPowerDisconnect = "android.intent.action.ACTION_POWER_DISCONNECTED";

        /// <summary>
        /// USBパーミッション状態
        /// </summary>
        /// <returns></returns>
        public bool IsPermissionComplete()
        {
            // Becomes true only when a granted permission result arrives in the foreground. A
            // detach or a power disconnect sets it back to false.
            return isPermissionComplete;
        }

        // インテントレシーバー
        static UsbReceiver Receiver { get; set; }

        // パーミッション待ち中の状態
        static bool isPermissionPending = false;

        // パーミッション許可済みの状態
        static bool isPermissionComplete = false;

        // 充電器から外れた時の状態
        static bool isPowerDisconnect = false;

        /// <summary>
        /// USB監視開始
        /// </summary>
        public void Start()
        {
            // A non-null Receiver means a receiver is already registered, so a repeated Start
            // neither registers again nor resets the flags.
            if (Receiver != null)
            {
                LogModel.WriteLog($"USBイベントの監視開始済み");
                return;
            }

            // 初期化
            isPermissionComplete = false;
            // isPowerDisconnect is left untouched here, so a power disconnect seen earlier still
            // blocks RequestPermission after a restart until a detach clears it.
            isPermissionPending = false;

            // インテントレシーバー登録
            LogModel.WriteLog($"レシーバー登録");
            // One filter carries all three actions, so one UsbReceiver instance handles every
            // event this service watches.
            IntentFilter filter = new IntentFilter();
            filter.AddAction(ActionUsbPermission);
            filter.AddAction(UsbManager.ActionUsbAccessoryDetached);
            filter.AddAction(ActionUsbPowerDisconnect);
            Receiver = new UsbReceiver();
            Application.Context.RegisterReceiver(Receiver, filter);
        }

        /// <summary>
        /// USB監視終了
        /// </summary>
        public void Stop()
        {
            if (Receiver != null)
            {
                LogModel.WriteLog($"レシーバー解除");
                Application.Context.UnregisterReceiver(Receiver);
                // Clearing the property after unregistering lets a later Start register a new
                // receiver. The detach handler depends on this, because it calls Stop.
                Receiver.Dispose();
                Receiver = null;
            }
        }

        /// <summary>
        /// パーミッション要求
        /// </summary>
        public bool RequestPermission()
        {
            // パーミッション許可待ち or 許可済みの場合
            if (isPermissionPending || isPermissionComplete)
            {
                LogModel.WriteLog($"パーミッション許可待ち or 許可済み");
                // True means a request has been made or permission was already granted. It does
                // not mean permission is granted; the outcome arrives later as a UsbMessage.
                return true;
            }

            // 充電器から外れた時は再接続しないと許可ダイアログが起動しないため不可に設定
            if (isPowerDisconnect)
            {
                LogModel.WriteLog($"充電切断から復帰していないため、再接続必須");
                // Stays false until a detach broadcast clears isPowerDisconnect.
                return false;
            }

            // USB接続有無チェック
            UsbManager manager = (UsbManager)Application.Context.GetSystemService(Context.UsbService);
            UsbAccessory[] accessoryList = manager.GetAccessoryList();
            // GetAccessoryList returns null when no accessory is attached.
            if (accessoryList == null)
            {
                LogModel.WriteLog($"USB接続なし");
                return false;
            }

            // パーミッション要求
            lock (Receiver)
            {
                LogModel.WriteLog($"接続許可を求めるダイアログを表示");
                // The lock object Receiver is the same instance that locks itself in OnReceive, so
                // setting the pending flag here and clearing it there do not interleave. Start
                // must run first, because locking a null Receiver throws ArgumentNullException.
                var intent = new Intent(ActionUsbPermission);
                // The intent's action matches the action registered in Start, so the system's
                // permission result comes back to UsbReceiver. Request code and flags are both 0.
                PendingIntent pendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, intent, 0);
                // Only the first accessory in the list is requested, even when several are
                // attached.
                manager.RequestPermission(accessoryList[0], pendingIntent);

                // パーミッション待ち中フラグ設定
                isPermissionPending = true;
            }

            return true;
        }

        /// <summary>
        /// USBイベントレシーバー
        /// </summary>
        class UsbReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                LogModel.WriteLog($"USBイベント受信 intent.Action = {intent.Action}");
                // The accessory extra is read for every action but used only by the detach case,
                // where a null value means the event is ignored.
                UsbAccessory accessory = (UsbAccessory)intent.GetParcelableExtra(UsbManager.ExtraAccessory);

                switch (intent.Action)
                {
                    // パーミッション通知
                    case ActionUsbPermission:
                        // バックグラウンド中は何もしない
                        MainApplication mainApp = (MainApplication)MvxAndroidApplication.Instance;
                        // In the background, the permission result is dropped without connecting
                        // or notifying. Clearing the pending flag lets a later foreground
                        // RequestPermission show the dialog again.
                        if (mainApp.LifecycleCallback.IsAppBackground())
                        {
                            // 許可待ちは終える(フォアグラウンドで再要求できるように)
                            isPermissionPending = false;
                            break;
                        }

                        lock (this)
                        {
                            LogModel.WriteLog($"パーミッション通知");
                            // A missing ExtraPermissionGranted extra reads as false and is handled
                            // as a denial.
                            if (intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false))
                            {
                                LogModel.WriteLog($"ユーザーが許可");
                                // Connect's return value is not checked, and isPermissionComplete
                                // is set whether or not it succeeded.
                                Mvx.IoCProvider.Resolve<IUsbService>().Connect();

                                // パーミッション許可済み
                                isPermissionComplete = true;

                                // 接続画面へ通知
                                Task.Run(() =>
                                {
                                    // Publishing from Task.Run lets OnReceive return without
                                    // waiting for message subscribers.
                                    Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>()
                                        .Publish(new UsbMessage(true));
                                });
                            }
                            else
                            {
                                LogModel.WriteLog($"ユーザーが不許可");

                                // 接続画面へ通知
                                Task.Run(() =>
                                {
                                    Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>()
                                        .Publish(new UsbMessage(false));
                                });
                            }

                            // パーミッション待ち終了
                            isPermissionPending = false;
                        }
                        break;

                    // USB切断通知
                    case UsbManager.ActionUsbAccessoryDetached:
                        // After a power disconnect, IusbService is already disconnected and
                        // IsConnected is false, so the isPowerDisconnect test is what still lets
                        // that detach reset everything.
                        if (accessory != null && (Mvx.IoCProvider.Resolve<IUsbService>().IsConnected() == true || isPowerDisconnect == true))
                        {
                            LogModel.WriteLog($"USB切断通知");
                            Mvx.IoCProvider.Resolve<IUsbService>().Disconnect();
                            // Stop unregisters this same receiver. No further USB events arrive
                            // until Start is called again.
                            Mvx.IoCProvider.Resolve<IUsbObserverService>().Stop();

                            // When a power disconnect came first, that handler has already
                            // published UsbMessage(false), so it is not published a second time.
                            if (isPowerDisconnect == false)
                            {
                                // 接続画面へ通知
                                Task.Run(() =>
                                {
                                    Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>()
                                        .Publish(new UsbMessage(false));
                                });
                            }

                            // 各状態をクリア
                            isPermissionPending = false;
                            isPermissionComplete = false;
                            // With all three flags cleared, RequestPermission can proceed again
                            // once Start has re-registered the receiver.
                            isPowerDisconnect = false;
                        }
                        break;

                    // USB充電切断通知
                    case ActionUsbPowerDisconnect:
                        // A power-disconnect broadcast while no connection is open is ignored, and
                        // the flags stay as they are.
                        if (Mvx.IoCProvider.Resolve<IUsbService>().IsConnected() == true)
                        {
                            LogModel.WriteLog($"USB充電切断通知");
                            Mvx.IoCProvider.Resolve<IUsbService>().Disconnect();

                            // 接続画面へ通知
                            Task.Run(() =>
                            {
                                Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>()
                                    .Publish(new UsbMessage(false));
                            });

                            // 各状態をクリア
                            isPermissionPending = false;
                            // The receiver stays registered so that the later detach still
                            // arrives. isPowerDisconnect makes RequestPermission return false
                            // until that detach clears it.
                            isPermissionComplete = false;

                            // 再接続必須として状態設定
                            isPowerDisconnect = true;
                        }
                        break;
                    
                    // それ以外は無視
                    default:
                        LogModel.WriteLog($"その他通知：{intent.Action}");
                        break;
                }
            }
        }
    }
}
