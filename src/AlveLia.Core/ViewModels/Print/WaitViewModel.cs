/*
 * Polls the printer state every 400 ms on a thread-pool task and, while this screen is showing,
 * goes to the scan screen once the printer reports idle. The poll loop keeps running after that
 * navigation and is owned by one cancellation token source. A stop message or view destruction
 * cancels it, and a reset message or the view appearing restarts it only if no loop is live. When
 * the screen appears again after having navigated, it closes itself instead of watching. In
 * two-color and digitize modes the mode can be toggled, which publishes a title update message.
 */
using System.Threading;
using System.Threading.Tasks;
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Print
{
    /// <summary>
    /// 待機画面: プリンターを監視し、アイドルになったらスキャン画面へ(監視はエラー検出のため印刷の流れの間続く)。
    /// スキャン画面から戻ったときは閉じる
    /// </summary>
    public class WaitViewModel : BaseViewModel
    {
        CancellationTokenSource watch;
        /// <summary>
        /// Cleared on disappearing and just before navigating, so the loop navigates at most once
        /// per showing and only between appearing and disappearing.
        /// </summary>
        volatile bool isShown;
        volatile bool isNavigated;

        public WaitViewModel()
        {
            UpdateDisplayTitle(Setting.Mode);
            On<StopSubscriptionTokenMessage>(m => watch?.Cancel());
            On<ResetSubscriptionTokenMessage>(m => Watch());
        }

        public string DisplayTitle { get; private set; }

        /// <summary>
        /// 2色とデジタイズを切り替えられる
        /// </summary>
        public bool CanChangeMode => Setting.Mode is RequestValue.PrinterMode.TwoColor or RequestValue.PrinterMode.Digitize;

        /// <summary>
        /// 2色⇔デジタイズ
        /// </summary>
        public IMvxCommand ChangeModeCommand => new MvxCommand(() =>
        {
            Setting.Mode = Setting.Mode == RequestValue.PrinterMode.TwoColor ? RequestValue.PrinterMode.Digitize : RequestValue.PrinterMode.TwoColor;
            Messenger.Publish(new UpdateTitleMessage(this, Setting.Mode));
        });

        public void UpdateDisplayTitle(RequestValue.PrinterMode mode)
        {
            DisplayTitle = ScanPrintSetting.Title(mode);
            RaisePropertyChanged(nameof(DisplayTitle));
        }

        public override void ViewAppeared()
        {
            if (isNavigated)
            {
                Task.Run(() => Nav.Close(this));
                return;
            }
            isShown = true;
            Watch();
        }

        public override void ViewDisappearing() => isShown = false;

        public override void ViewDestroy(bool viewFinishing = true)
        {
            watch?.Cancel();
            base.ViewDestroy(viewFinishing);
        }

        // 監視していなければ始める
        void Watch()
        {
            // A live loop is kept, so repeated appear events or reset messages don't start a
            // second poller; only a cancelled or never-started one is replaced.
            if (watch != null && !watch.IsCancellationRequested)
            {
                return;
            }
            var cts = watch = new CancellationTokenSource();
            Task.Run(async () =>
            {
                while (!cts.IsCancellationRequested)
                {
                    await Task.Delay(400);
                    if (!cts.IsCancellationRequested && AskState(out var s) == StatusCode.Success && s.IsIdle && isShown)
                    {
                        isShown = false;
                        isNavigated = true;
                        await Nav.Navigate<ScanViewModel>();
                    }
                }
            });
        }
    }
}
