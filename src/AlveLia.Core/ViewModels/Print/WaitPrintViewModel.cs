/*
 * Sends the print job when the screen initializes, repeating it every 300 ms while the printer
 * answers Busy, and goes to the completion screen on success. On any other result it polls the
 * state every 400 ms until the printer stops reporting a printer error. It then shows a failure
 * toast and closes this screen.
 */
using System.Threading.Tasks;
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Properties;

namespace AlveLia.Core.ViewModels.Print
{
    /// <summary>
    /// 印刷中: 印刷して完了画面へ。失敗はエラー解除を待って印刷設定へ戻る
    /// </summary>
    public class WaitPrintViewModel : BaseViewModel
    {
        public override Task Initialize()
        {
            Task.Run(async () =>
            {
                StatusCode code;
                while ((code = GalsavoApi.PrintSequence(Setting.Print)) == StatusCode.Busy)
                {
                    await Task.Delay(300);
                }
                if (code == StatusCode.Success)
                {
                    await Nav.Navigate<PrintCompleteViewModel>();
                    return;
                }
                while (AskState(out _) == StatusCode.PrinterError)
                {
                    await Task.Delay(400);
                }
                Toast(Resources.Failed);
                await Nav.Close(this);
            });
            // Initialize returns at once, and the print loop carries on in its own task.
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// 印刷完了: ホームへ
    /// </summary>
    public class PrintCompleteViewModel : BaseViewModel
    {
    }
}
