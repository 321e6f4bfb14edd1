/*
 * View models for the help detail screens, each playing an instruction animation for one printer
 * task. Each concrete class only names its image resource. The shared replay command and the annex
 * commands publish messenger messages that carry the view model, and the receivers reload or show
 * the images. The master change screen adds a second annex animation; one message type opens and
 * closes it, with true to open and false to close.
 */
using AlveLia.Core.Messages;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Help
{
    /// <summary>
    /// ヘルプ詳細の共通: 操作説明画像とその再生
    /// </summary>
    public abstract class HelpDetailViewModel : BaseViewModel
    {
        public abstract string PlayImage { get; }

        /// <summary>
        /// The property builds a new command on every read; the command holds no state and only
        /// publishes.
        /// </summary>
        public IMvxCommand ReplayCommand => new MvxCommand(() => Messenger.Publish(new HelpPlayImageReloadMessage(this)));
    }

    /// <summary>
    /// インク交換
    /// </summary>
    public class HelpDetailChangeInkViewModel : HelpDetailViewModel
    {
        public override string PlayImage => "res:help_change_ink";
    }

    /// <summary>
    /// 排版ボックスを空にする
    /// </summary>
    public class HelpDetailDiscardMasterViewModel : HelpDetailViewModel
    {
        public override string PlayImage => "res:help_discard_master";
    }

    /// <summary>
    /// マスター交換(付属物のポップアップあり)
    /// </summary>
    public class HelpDetailChangeMasterViewModel : HelpDetailViewModel
    {
        /// <summary>
        /// 付属物ポップアップ表示中
        /// </summary>
        public static bool IsShowingMasterAnnex { get; set; }

        public override string PlayImage => "res:help_change_master";
        public string AnnexPlayImage => "res:help_change_master_annex";
        public IMvxCommand AnnexCommand => new MvxCommand(() => Messenger.Publish(new HelpChangeMasterAnnexMessage(this, true)));
        public IMvxCommand CloseAnnexCommand => new MvxCommand(() => Messenger.Publish(new HelpChangeMasterAnnexMessage(this, false)));
        public IMvxCommand AnnexReplayCommand => new MvxCommand(() => Messenger.Publish(new HelpAnnexPlayImageReloadMessage(this)));
    }

    /// <summary>
    /// FAQ(アセットのページ)
    /// </summary>
    public class HtmlHelpViewModel : BaseViewModel
    {
    }
}
