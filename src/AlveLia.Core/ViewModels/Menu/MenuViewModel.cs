/*
 * Drawer menu whose commands open, without parameters, the download and upload screens for the app
 * program file, the program label editor and the licence screen.
 */
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Menu
{
    /// <summary>
    /// ドロワーメニュー
    /// </summary>
    public class MenuViewModel : BaseViewModel
    {
        public IMvxCommand DownloadCommand => new MvxCommand(() => Nav.Navigate<DownloadViewModel>());
        public IMvxCommand UploadCommand => new MvxCommand(() => Nav.Navigate<UploadViewModel>());
        public IMvxCommand EditLabelCommand => new MvxCommand(() => Nav.Navigate<EditProgramLabelViewModel>());
        public IMvxCommand LicenceCommand => new MvxCommand(() => Nav.Navigate<LicenceViewModel>());
    }
}
