/*
 * Messenger messages for the digitize editing flow: touches, mode changes, deletion and its undo,
 * undoing a touch, closing a multi-point region, error text, and zoom save and restore. They also
 * include a pair in which an area mask is requested at a preview size and returned as ARGB pixels.
 * Most messages carry only a sender; those with a payload expose it as a read-only property set in
 * the constructor.
 */
using AlveLia.Core.Models;
using MvvmCross.Plugin.Messenger;

namespace AlveLia.Core.Messages
{
    /// <summary>
    /// デジタイズ開始(Sender = DigitizePreviewViewModel)
    /// </summary>
    public class DigitizerInitializeMessage : MvxMessage
    {
        public DigitizerInitializeMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// 画像へのタッチ
    /// </summary>
    public class DigitizerTuchMessage : MvxMessage
    {
        /// <summary>
        /// The point holds X and Y as fractions of the image together with its edit mode, so one
        /// message gives the receiver everything about the touch.
        /// </summary>
        public DigitizerTuchMessage(object sender, TuchPoint point) : base(sender)
        {
            Point = point;
        }

        public TuchPoint Point { get; }
    }

    /// <summary>
    /// 編集モード変更(同じモードは仮点の確定)
    /// </summary>
    public class DigitizerModeMessage : MvxMessage
    {
        public DigitizerModeMessage(object sender, DigitizerMode mode) : base(sender)
        {
            Mode = mode;
        }

        public DigitizerMode Mode { get; }
    }

    /// <summary>
    /// 選択領域の削除
    /// </summary>
    public class DigitizerDeleteMessage : MvxMessage
    {
        public DigitizerDeleteMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// 削除完了(ViewModelへ)
    /// </summary>
    public class DigitizerDeleteCompleteToViewModelMessage : MvxMessage
    {
        public DigitizerDeleteCompleteToViewModelMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// 削除の取り消し
    /// </summary>
    public class DigitizerDeleteUndoMessage : MvxMessage
    {
        public DigitizerDeleteUndoMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// 最後のタッチの取り消し
    /// </summary>
    public class DigitizerUndoMessage : MvxMessage
    {
        public DigitizerUndoMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// N点選択の領域を閉じる
    /// </summary>
    public class DigitizerPreFixMessage : MvxMessage
    {
        public DigitizerPreFixMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// デジタイズのエラー表示
    /// </summary>
    public class DigitizerErrMessage : MvxMessage
    {
        /// <summary>
        /// The text itself is the sender, so subscribers can read it through either Sender or Text.
        /// </summary>
        public DigitizerErrMessage(string text) : base(text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    /// <summary>
    /// 領域マスクの要求
    /// </summary>
    public class DigitizerRequestBitmapMessage : MvxMessage
    {
        /// <summary>
        /// Size gives the pixel width and height the returned mask should cover.
        /// </summary>
        public DigitizerRequestBitmapMessage(object sender, PreviewSize size) : base(sender)
        {
            Size = size;
        }

        public PreviewSize Size { get; }
    }

    /// <summary>
    /// 領域マスク(ARGB)
    /// </summary>
    public class DigitizerBitmapMessage : MvxMessage
    {
        /// <summary>
        /// The pixel array is also the sender; each int is one ARGB pixel.
        /// </summary>
        public DigitizerBitmapMessage(int[] pixels) : base(pixels)
        {
            Pixels = pixels;
        }

        public int[] Pixels { get; }
    }

    /// <summary>
    /// 拡大状態の保存
    /// </summary>
    public class DigitizerScaleSaveMessage : MvxMessage
    {
        /// <summary>
        /// Pairs with DigitizerScaleChangeMessage: this one stores the current zoom, and that one
        /// restores it later.
        /// </summary>
        public DigitizerScaleSaveMessage(object sender) : base(sender) { }
    }

    /// <summary>
    /// 保存した拡大状態に戻す
    /// </summary>
    public class DigitizerScaleChangeMessage : MvxMessage
    {
        public DigitizerScaleChangeMessage(object sender) : base(sender) { }
    }
}
