/*
 * Backup screens that move the app program file between the tablet and the printer. Upload and
 * download both open WaitDataViewModel with a bool: true to send, false to receive. Download asks
 * for confirmation first. WaitDataViewModel runs the transfer on a background task and writes a
 * received CSV only on success. It then opens DataCompleteViewModel, or shows a failure toast and
 * closes itself.
 */
using System.Threading.Tasks;
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Menu
{
    /// <summary>
    /// アップロード: アプリプログラムファイルをプリンターへ送る
    /// </summary>
    public class UploadViewModel : BaseViewModel
    {
        public IMvxCommand SendCommand => new MvxCommand(() => Nav.Navigate<WaitDataViewModel, bool>(true));
    }

    /// <summary>
    /// ダウンロード: 確認してプリンターのプログラムファイルを受け取る
    /// </summary>
    public class DownloadViewModel : BaseViewModel
    {
        public IMvxCommand ReceiveCommand => new MvxCommand(() =>
        {
            // Subscribed before the dialog opens so the reply is caught; the download starts only
            // when OK was pressed.
            Once<ButtonDialogMessage>(m =>
            {
                if (m.IsOk)
                {
                    Nav.Navigate<WaitDataViewModel, bool>(false);
                }
            });
            Get<IDialogService>().ShowButtonDialog(Resources.RestoreTitle, Resources.RestoreMessage, Resources.Cancel, Resources.Ok, DialogModel.DialogType.AppStoreAppUpdate);
        });
    }

    /// <summary>
    /// 送受信中(true: アップロード false: ダウンロード)
    /// </summary>
    public class WaitDataViewModel : BaseViewModel<bool>
    {
        bool isUpload;

        public override void Prepare(bool parameter) => isUpload = parameter;

        public override Task Initialize()
        {
            // The task is not awaited, so Initialize returns at once and the wait screen shows
            // while the transfer runs.
            Task.Run(async () =>
            {
                var file = Get<IFileService>();
                StatusCode code;
                if (isUpload)
                {
                    code = await GalsavoApi.UploadProgramSequenceAsync(file.GetAppProgramFilePath());
                }
                else
                {
                    string csv;
                    (code, csv) = await GalsavoApi.DownloadProgramSequenceAsync();
                    // A failed download leaves the existing app program file unchanged.
                    if (code == StatusCode.Success)
                    {
                        file.WriteAppProgramFile(csv);
                    }
                }
                if (code == StatusCode.Success)
                {
                    await Nav.Navigate<DataCompleteViewModel>();
                }
                else
                {
                    Toast(Resources.Failed);
                    await Nav.Close(this);
                }
            });
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// 送受信完了: ホームへ
    /// </summary>
    public class DataCompleteViewModel : BaseViewModel
    {
    }
}
