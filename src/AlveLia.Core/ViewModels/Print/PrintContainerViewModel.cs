/*
 * Print settings screen that gathers the continuous, sorter, n-up and program choices and turns
 * them into a PrintSetting when printing. It owns the side BindViewModel through Bind, closes it
 * when continuous is switched off, and opens it only if no BindFragment is showing. Picking a
 * program in ProgramRegistListViewModel comes back as a PopBackStackMessage. That message switches
 * to program print view and shows the program's label.
 */
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using AlveLia.Core.ViewModels.Print.PrintProgramMenu;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Print
{
    /// <summary>
    /// 印刷設定: 連続、仕分け、割り付け(右側の設定画面)、プログラム印刷、印刷
    /// </summary>
    public class PrintContainerViewModel : BaseViewModel
    {
        ViewId viewId;
        int nupIndex;

        public PrintContainerViewModel()
        {
            // 連続ONの間は右側の設定画面を残す(戻るで2つ戻る)。OFFで閉じる
            Continuos = new SwitchItem(Resources.Continuous, () =>
            {
                // Runs on every switch change; only switching off while a panel is open closes and
                // forgets the panel.
                if (!Continuos.IsOn && Bind != null)
                {
                    Nav.Close(Bind);
                    Bind = null;
                }
            });
            PrintProgram = new PrintProgram(() => Nav.Navigate<ProgramRegistListViewModel, ViewId>(ViewId.USER_CONFIRM_READ_003));
            On<PopBackStackMessage>(m =>
            {
                if (m.ViewId == ViewId.ProgramPrintSetting)
                {
                    ViewId = ViewId.ProgramPrint;
                    PrintProgram.Label = Setting.Program.Text;
                }
            });
        }

        public SwitchItem Continuos { get; }
        public PrintProgram PrintProgram { get; }
        public ViewId ViewId { get => viewId; set => SetProperty(ref viewId, value); }

        /// <summary>
        /// 印刷を指示した
        /// </summary>
        public bool IsPrinted { get; private set; }

        /// <summary>
        /// 割り付け(0:1面 1:2面 2:4面)
        /// </summary>
        public int NupIndex
        {
            get => nupIndex;
            set
            {
                SetProperty(ref nupIndex, value);
                RaisePropertyChanged(nameof(NupText));
            }
        }

        /// <summary>
        /// NupIndex must stay within the number of comma-separated items in NupItems.
        /// </summary>
        public string NupText => Resources.NupItems.Split(',')[NupIndex];

        /// <summary>
        /// 表示中の右側の設定画面
        /// </summary>
        public BindViewModel Bind { get; set; }

        public bool IsAlreadyBind() => Get<IFragmentService>().IsExsistFragment("BindFragment");

        public IMvxCommand NupCommand => new MvxCommand(() =>
        {
            if (!IsAlreadyBind())
            {
                Nav.Navigate<BindViewModel, PrintContainerViewModel>(this);
            }
        });

        public IMvxCommand PrintCommand => new MvxCommand(() =>
        {
            IsPrinted = true;
            // Program copies and sets apply only in program print view; otherwise one copy is
            // printed.
            var program = ViewId == ViewId.ProgramPrint ? Setting.Program : null;
            // Nup is 1 shifted left by the index: index 0 gives 1, 1 gives 2 and 2 gives 4. With a
            // program, copies are copies times sets, so 5 copies in 3 sets gives 15. The digitize
            // mask is passed only in digitize mode.
            Setting.Print = new PrintSetting
            {
                Mode = Setting.Mode,
                Copies = program == null ? 1 : program.Copies * program.Sets,
                Continuous = Continuos.IsOn,
                TapeSorter = PrintProgram.TapeSorter.IsOn,
                PaperSorter = PrintProgram.PaperSorter.IsOn,
                Nup = 1 << NupIndex,
                DigitizeMask = Setting.Mode == RequestValue.PrinterMode.Digitize ? Setting.DigitizeMask : null,
            };
            Nav.Navigate<WaitPrintViewModel>();
        });
    }
}
