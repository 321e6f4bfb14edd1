/*
 * Messenger messages that carry dialog results back to subscribers. ButtonDialogMessage and
 * ConnectErrorDialogCloseMessage have a static Publish that resolves the messenger from the IoC
 * container and publishes a new instance.
 */
using AlveLia.Core.Models;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace AlveLia.Core.Messages
{
    /// <summary>
    /// 単一選択ダイアログの結果
    /// </summary>
    public class DialogCompleteMessage : MvxMessage
    {
        /// <summary>
        /// The info object also serves as the message sender.
        /// </summary>
        public DialogCompleteMessage(DialogInfo info) : base(info)
        {
            Info = info;
        }

        public DialogInfo Info { get; }
    }

    /// <summary>
    /// テキスト編集ダイアログの結果
    /// </summary>
    public class DialogTextEditMessage : MvxMessage
    {
        public DialogTextEditMessage(object sender) : base(sender) { }

        /// <summary>
        /// Text and IsConfirm are settable, so the publisher fills them in after construction.
        /// </summary>
        public string Text { get; set; }
        public bool IsConfirm { get; set; }
    }

    /// <summary>
    /// ボタンダイアログ(設定復元確認)の結果
    /// </summary>
    public class ButtonDialogMessage : MvxMessage
    {
        public ButtonDialogMessage(object sender, bool isOk) : base(sender)
        {
            IsOk = isOk;
        }

        public bool IsOk { get; }

        /// <summary>
        /// The messenger is resolved on each call, so the IoC container must already be set up.
        /// </summary>
        public static void Publish(object sender, bool isOk) => Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ButtonDialogMessage(sender, isOk));
    }

    /// <summary>
    /// 接続エラーダイアログを閉じた
    /// </summary>
    public class ConnectErrorDialogCloseMessage : MvxMessage
    {
        public ConnectErrorDialogCloseMessage(object sender) : base(sender) { }

        public static void Publish(object sender) => Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ConnectErrorDialogCloseMessage(sender));
    }
}
