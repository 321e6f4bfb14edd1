/*
 * Messenger messages for the help and error screens: closing the error display along with the name
 * of the screen to return to, updating the shown error, replaying help images, and showing or
 * hiding the annex popup of the master change help.
 */
using AlveLia.Core.Models;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace AlveLia.Core.Messages
{
    /// <summary>
    /// エラー解除: ヘルプ画面を閉じる(FragmentNameはエラー前の画面)
    /// </summary>
    public class ErrorCloseMessage : MvxMessage
    {
        public ErrorCloseMessage(object sender, string fragmentName) : base(sender)
        {
            FragmentName = fragmentName;
        }

        public string FragmentName { get; }

        /// <summary>
        /// The messenger is resolved on each call, so the IoC container must be set up before use.
        /// </summary>
        public static void Publish(object sender, string fragmentName) => Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ErrorCloseMessage(sender, fragmentName));
    }

    /// <summary>
    /// 表示中のエラーの更新
    /// </summary>
    public class ErrorUpdateMessage : MvxMessage
    {
        /// <summary>
        /// The error info also serves as the message sender.
        /// </summary>
        public ErrorUpdateMessage(ErrorInfo errorInfo) : base(errorInfo)
        {
            ErrorInfo = errorInfo;
        }

        public ErrorInfo ErrorInfo { get; }
    }

    /// <summary>
    /// 操作説明画像の再生
    /// </summary>
    public class HelpPlayImageReloadMessage : MvxMessage
    {
        public HelpPlayImageReloadMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// 付属物画像の再生
    /// </summary>
    public class HelpAnnexPlayImageReloadMessage : MvxMessage
    {
        public HelpAnnexPlayImageReloadMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// マスター交換の付属物ポップアップ表示/非表示
    /// </summary>
    public class HelpChangeMasterAnnexMessage : MvxMessage
    {
        /// <summary>
        /// True shows the popup and false hides it.
        /// </summary>
        public HelpChangeMasterAnnexMessage(object sender, bool isShowPopup) : base(sender)
        {
            IsShowPopup = isShowPopup;
        }

        public bool IsShowPopup { get; }
    }
}
