/*
 * Printer error screen that shows an ErrorInfo until the printer clears it. After Initialize, a
 * background loop queries the printer state every 500 ms. It closes the screen once a query
 * succeeds and reports no error. Update messages replace the shown error, and close messages end
 * the screen. One CancellationTokenSource both stops the loop and guards Close, so Nav.Close runs
 * at most once.
 */
using System.Threading;
using System.Threading.Tasks;
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.ViewModels.Help;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Menu
{
    /// <summary>
    /// プリンターエラー画面: 解除されるまで状態を問い合わせ、解除で閉じる
    /// </summary>
    public class HelpViewModel : BaseViewModel<ErrorInfo>
    {
        readonly CancellationTokenSource watch = new CancellationTokenSource();
        ErrorInfo errorInfo;

        /// <summary>
        /// バックグラウンド中にエラーが起きた(前面に戻ったら表示する)
        /// </summary>
        public static bool IsNeedNavigateByParam { get; set; }

        public ErrorInfo ErrorInfo
        {
            get => errorInfo;
            set
            {
                SetProperty(ref errorInfo, value);
                RaisePropertyChanged(nameof(HasDetail));
            }
        }

        /// <summary>
        /// 詳細画面がある
        /// </summary>
        public bool HasDetail => ErrorInfo?.ErrorCode is "ink" or "master" or "discard";

        /// <summary>
        /// エラーの詳細画面へ
        /// </summary>
        public IMvxCommand DetailCommand => new MvxCommand(() =>
        {
            switch (ErrorInfo.ErrorCode)
            {
                case "ink":
                    Nav.Navigate<HelpDetailChangeInkViewModel>();
                    break;
                case "master":
                    Nav.Navigate<HelpDetailChangeMasterViewModel>();
                    break;
                case "discard":
                    Nav.Navigate<HelpDetailDiscardMasterViewModel>();
                    break;
            }
        });

        public override void Prepare(ErrorInfo parameter) => ErrorInfo = parameter;

        public override Task Initialize()
        {
            On<ErrorUpdateMessage>(m => ErrorInfo = m.ErrorInfo);
            On<ErrorCloseMessage>(m => Close());
            Task.Run(async () =>
            {
                while (!watch.IsCancellationRequested)
                {
                    await Task.Delay(500);
                    // The token is checked again after the delay because the screen may have
                    // closed while waiting. A failed query or a reported error keeps the loop
                    // polling.
                    if (!watch.IsCancellationRequested && AskState(out var s) == StatusCode.Success && s.Error == null)
                    {
                        Close();
                    }
                }
            });
            return Task.CompletedTask;
        }

        // 一度だけ閉じる(上の詳細画面も閉じる)
        void Close()
        {
            if (!watch.IsCancellationRequested)
            {
                watch.Cancel();
                Nav.Close(this);
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Cancelling here ends the loop when the view goes away without Close, and it makes a
            // later Close do nothing.
            watch.Cancel();
            base.ViewDestroy(viewFinishing);
        }
    }
}
