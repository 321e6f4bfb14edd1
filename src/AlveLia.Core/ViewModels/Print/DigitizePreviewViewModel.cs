/*
 * Digitize preview, where the user marks regions on the scanned front page and then prints with
 * them. The view model keeps only the current DigitizerMode and the button state. The region
 * editing is done by the receivers of the messages it publishes for mode changes, touches, undo
 * and fixes. Results come back as delete, error and bitmap messages. After each action it saves
 * the zoom, raises Data on a background task and then asks for the zoom to be restored, so the
 * redraw keeps the user's scale.
 */
using System.Threading.Tasks;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Print
{
    /// <summary>
    /// デジタイズプレビュー: タッチで領域を選び、2色目で印刷する。ボタン状態はコンバーターが設定する
    /// </summary>
    public class DigitizePreviewViewModel : BaseViewModel
    {
        /// <summary>
        /// ARGB text colors packed as ints; unchecked is needed because a value with the top byte
        /// set is too large for int.
        /// </summary>
        public int _textWhite = unchecked((int)0xFFFFFFFF);
        public int _textGray = unchecked((int)0xFFB4B4B4);
        public int _textBlue = unchecked((int)0xFF0068B7);
        bool editEndButtonIsDisable, multiPointFixButtonIsDisable, areaFixButtonIsDisable;
        bool isVisibleEditEnd = true, isVisibleMultiPointFix, isVisibleAreaFix, isPreFix;

        public DigitizePreviewViewModel()
        {
            EditEndButton = new TextButton(_textWhite, ButtonColor.blue);
            MultiPointFixButton = new TextButton(_textGray, ButtonColor.gray);
            AreaFixButton = new TextButton(_textGray, ButtonColor.gray);
        }

        /// <summary>
        /// Reads Setting.Front on every access, so raising this property makes bindings pick up a
        /// changed preview.
        /// </summary>
        public PreviewData Data => Setting.Front;
        public DigitizerMode Mode { get; private set; }

        public DigitizerButton ViewModeButton { get; } = new DigitizerButton();
        public DigitizerButton EditModeButton { get; } = new DigitizerButton();
        public DigitizerButton TwoPointButton { get; } = new DigitizerButton();
        public DigitizerButton MultiPointButton { get; } = new DigitizerButton();
        public DigitizerButton DeleteButton { get; } = new DigitizerButton();
        public DigitizerButton UndoButton { get; } = new DigitizerButton();
        public TextButton EditEndButton { get; }
        public TextButton MultiPointFixButton { get; }
        public TextButton AreaFixButton { get; }

        public bool EditEndButtonIsDisable { get => editEndButtonIsDisable; set => SetProperty(ref editEndButtonIsDisable, value); }
        public bool MultiPointFixButtonIsDisable { get => multiPointFixButtonIsDisable; set => SetProperty(ref multiPointFixButtonIsDisable, value); }
        public bool AreaFixButtonIsDisable { get => areaFixButtonIsDisable; set => SetProperty(ref areaFixButtonIsDisable, value); }
        public bool IsVisibleEditEnd { get => isVisibleEditEnd; set => SetProperty(ref isVisibleEditEnd, value); }
        public bool IsVisibleMultiPointFix { get => isVisibleMultiPointFix; set => SetProperty(ref isVisibleMultiPointFix, value); }
        public bool IsVisibleAreaFix { get => isVisibleAreaFix; set => SetProperty(ref isVisibleAreaFix, value); }
        public bool IsPreFix { get => isPreFix; set => SetProperty(ref isPreFix, value); }

        /// <summary>
        /// These can-execute checks read each button's IsDisable, which this class never sets, so
        /// whatever updates those buttons controls whether the commands are enabled.
        /// </summary>
        public IMvxCommand ViewModeCommand => new MvxCommand(() => ChangeMode(DigitizerMode.None), () => !ViewModeButton.IsDisable);
        /// <summary>
        /// Edit mode is offered only from view mode and enters two-point mode, the same mode
        /// Initialize starts in.
        /// </summary>
        public IMvxCommand EditModeCommand => new MvxCommand(() => ChangeMode(DigitizerMode.TwoPoint), () => Mode == DigitizerMode.None);
        public IMvxCommand TwoPointCommand => new MvxCommand(() => ChangeMode(DigitizerMode.TwoPoint), () => !TwoPointButton.IsDisable);
        public IMvxCommand MultiPointCommand => new MvxCommand(() => ChangeMode(DigitizerMode.MultiPoint), () => !MultiPointButton.IsDisable);
        public IMvxCommand DeleteCommand => new MvxCommand(() => ChangeMode(DigitizerMode.Delete), () => !DeleteButton.IsDisable);
        public IMvxCommand EditEndCommand => new MvxCommand(() => ChangeMode(DigitizerMode.None), () => !EditEndButtonIsDisable);
        public IMvxCommand UndoCommand => new MvxCommand(() => PublishAndRefresh(new DigitizerUndoMessage(this)), () => !UndoButton.IsDisable);
        public IMvxCommand MultiPointFixCommand => new MvxCommand(() => PublishAndRefresh(new DigitizerPreFixMessage(this)), () => !MultiPointFixButtonIsDisable);

        /// <summary>
        /// 仮の領域を確定する
        /// </summary>
        public IMvxCommand AreaFixCommand => new MvxCommand(() => PublishAndRefresh(new DigitizerModeMessage(this, Mode)), () => !AreaFixButtonIsDisable);

        /// <summary>
        /// 画像へのタッチ(CustomPhotoView)
        /// </summary>
        public IMvxCommand TuchCommand => new MvxCommand<TuchPoint>(p =>
        {
            // The current mode is stamped on the touch before publishing; in view mode the
            // can-execute refuses touches.
            p.Mode = Mode;
            PublishAndRefresh(new DigitizerTuchMessage(this, p));
        }, p => Mode != DigitizerMode.None);

        /// <summary>
        /// 領域マスクを受け取り印刷設定へ
        /// </summary>
        public IMvxCommand NextCommand => new MvxCommand(() =>
        {
            // The bitmap request is published before navigating. The mask arrives as a
            // DigitizerBitmapMessage and is stored in Setting.DigitizeMask, which
            // PrintContainerViewModel passes on for digitize jobs.
            Messenger.Publish(new DigitizerRequestBitmapMessage(this, Data.Size));
            Nav.Navigate<PrintContainerViewModel>();
        });

        public override Task Initialize()
        {
            On<DigitizerErrMessage>(m => Get<IToastService>().ShowSnackbar(m.Text));
            // A delete shows a snackbar whose undo action sends DigitizerDeleteUndoMessage, which
            // this class also handles with a refresh.
            On<DigitizerDeleteCompleteToViewModelMessage>(m =>
            {
                Get<IToastService>().ShowSnackbarAction(Resources.AreaDeleted, Resources.Undo, new DigitizerDeleteUndoMessage(this));
                Refresh();
            });
            On<DigitizerDeleteUndoMessage>(m => Refresh());
            On<DigitizerBitmapMessage>(m => Setting.DigitizeMask = m.Pixels);
            // The receivers are initialized first, then two-point mode is set and announced, so
            // editing starts without pressing edit.
            Messenger.Publish(new DigitizerInitializeMessage(this));
            Mode = DigitizerMode.TwoPoint;
            Messenger.Publish(new DigitizerModeMessage(this, Mode));
            return Task.CompletedTask;
        }

        // 拡大状態を保ってモードを変える
        void ChangeMode(DigitizerMode mode)
        {
            // Mode is set before publishing, so any can-execute check after the message sees the
            // new mode.
            Mode = mode;
            Messenger.Publish(new DigitizerModeMessage(this, mode));
            Refresh();
        }

        void PublishAndRefresh<T>(T message) where T : MvvmCross.Plugin.Messenger.MvxMessage
        {
            Messenger.Publish(message);
            Refresh();
        }

        // コンバーターが処理したあとに拡大状態を保って画像を作り直させる
        void Refresh()
        {
            // The scale is saved synchronously before the background task raises Data, so the
            // restore message that follows has a saved scale to use.
            Messenger.Publish(new DigitizerScaleSaveMessage(this));
            Task.Run(() =>
            {
                RaisePropertyChanged(nameof(Data));
                Messenger.Publish(new DigitizerScaleChangeMessage(this));
            });
        }
    }
}
