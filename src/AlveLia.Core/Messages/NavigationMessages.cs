/*
 * Messenger messages for navigation and app-wide state: going back one screen, going home, popping
 * back to a given screen, stopping and restarting printer state monitoring, updating the title
 * after a mode change, and USB connection changes.
 */
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Models;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace AlveLia.Core.Messages
{
    /// <summary>
    /// 1画面戻る
    /// </summary>
    public class BackMessage : MvxMessage
    {
        public BackMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// ホーム(メイン画面)へ
    /// </summary>
    public class HomeMessage : MvxMessage
    {
        public HomeMessage(object sender) : base(sender) { }

        /// <summary>
        /// Resolves the messenger on each call, so code that holds no messenger reference can still
        /// publish.
        /// </summary>
        public static void Publish(object sender) => Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new HomeMessage(sender));
    }

    /// <summary>
    /// 指定画面まで戻る
    /// </summary>
    public class PopBackStackMessage : MvxMessage
    {
        /// <summary>
        /// ViewId names the screen to stop at when popping the back stack.
        /// </summary>
        public PopBackStackMessage(object sender, ViewId viewId) : base(sender)
        {
            ViewId = viewId;
        }

        public ViewId ViewId { get; }
    }

    /// <summary>
    /// プリンター状態監視の停止
    /// </summary>
    public class StopSubscriptionTokenMessage : MvxMessage
    {
        public StopSubscriptionTokenMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// プリンター状態監視の再開
    /// </summary>
    public class ResetSubscriptionTokenMessage : MvxMessage
    {
        public ResetSubscriptionTokenMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// モード変更による画面タイトル更新
    /// </summary>
    public class UpdateTitleMessage : MvxMessage
    {
        /// <summary>
        /// Carries the new mode, from which the receiver picks the title.
        /// </summary>
        public UpdateTitleMessage(object sender, RequestValue.PrinterMode printerMode) : base(sender)
        {
            PrinterMode = printerMode;
        }

        public RequestValue.PrinterMode PrinterMode { get; }
    }

    /// <summary>
    /// USB接続状態の変化
    /// </summary>
    public class UsbMessage : MvxMessage
    {
        /// <summary>
        /// The sender is the fixed string "UsbMessage" because there is no sender object;
        /// subscribers read IsConnected.
        /// </summary>
        public UsbMessage(bool isConnected) : base(nameof(UsbMessage))
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; }
    }
}
