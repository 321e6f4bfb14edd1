/*
 * Print setup screen that passes three switch toggles to commands on PrintContainerViewModel.
 * OnViewCreated sets the title and chooses the action bar style from whether the view model is
 * already bound. It also gives the toast service this layout and subscribes the continuous,
 * tape-sorter and paper-sorter switches, and OnDestroyView unsubscribes all three. The sorter
 * switches run their command on every change. The continuous switch reacts only to a guarded
 * switch-off and then detaches itself.
 */
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Print
{
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class PrintContainerFragment : BaseFragment<PrintContainerViewModel>
    {
        /// <summary>
        /// Switch control of Continuous
        /// </summary>
        SwitchCompat toggleSw_Continuous;

        /// <summary>
        /// Switch control of TapeSorter
        /// </summary>
        SwitchCompat toggleSw_Tape;

        /// <summary>
        /// Switch control of PaperSorter
        /// </summary>
        SwitchCompat toggleSw_Paper;

        protected override int FragmentLayoutId => Resource.Layout.activity_printcontainer;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Activity.Title = ((MainContainerActivity)Activity).PrintModeDisplayTitle;

            // Actionbarスタイルをセットする
            if (ViewModel.IsAlreadyBind())
            {
                // If IsAlreadyBind returns true, the first style flag is false; otherwise both
                // flags are true.
                SetActionBarStyle(false, true, ActionBarStyleType.BlueBack);
            }
            else
            {
                SetActionBarStyle(true, true, ActionBarStyleType.BlueBack);
            }

            // Toastのセット
            var containerLayout = view.FindViewById(Resource.Id.tContainerLayout);
            Mvx.IoCProvider.Resolve<Core.Services.IToastService>().SetView(containerLayout);

            //toggleSw_Continuous
            toggleSw_Continuous = (SwitchCompat)view.FindViewById(Resource.Id.swOrderTape);
            // The continuous switch is looked up from the root view by swOrderTape; if that
            // returns null, it is left unsubscribed.
            if (toggleSw_Continuous != null)
                toggleSw_Continuous.CheckedChange += ToggleSw_Continuous_CheckedChange;

            //toggleSw_TapeSorter
            MvxFrameControl orderTapeFrameControl = (MvxFrameControl)view.FindViewById(Resource.Id.fc_ordertape);
            // Both sorter switches reuse the swOrderTape id, so each one is found by searching
            // inside its own MvxFrameControl (fc_ordertape or fc_orderpaper) instead of the root
            // view.
            toggleSw_Tape = (SwitchCompat)orderTapeFrameControl.FindViewById(Resource.Id.swOrderTape);
            if (toggleSw_Tape != null)
                toggleSw_Tape.CheckedChange += ToggleSw_Tape_CheckedChange;

            //toggleSw_Paper
            MvxFrameControl orderPaperFrameControl = (MvxFrameControl)view.FindViewById(Resource.Id.fc_orderpaper);
            toggleSw_Paper = (SwitchCompat)orderPaperFrameControl.FindViewById(Resource.Id.swOrderTape);
            if (toggleSw_Paper != null)
                toggleSw_Paper.CheckedChange += ToggleSw_Paper_CheckedChange;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnDestroyView()
        {
            // Removing a handler that is not attached does nothing in C#, so removing the
            // continuous handler is harmless when it has already detached itself.
            base.OnDestroyView();

            // イベントの解除
            toggleSw_Continuous.CheckedChange -= ToggleSw_Continuous_CheckedChange;
            toggleSw_Tape.CheckedChange -= ToggleSw_Tape_CheckedChange;
            toggleSw_Paper.CheckedChange -= ToggleSw_Paper_CheckedChange;
        }

        /// <summary>
        /// Continuous section switching
        /// </summary>
        private void ToggleSw_Continuous_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // OFF切り替え時はアラートを有効
            if (e.IsChecked == false && !ViewModel.IsPrinted &&
                !ViewModel.PrintProgram.IsVisibleProgramMenu)
            {
                // 連晒印刷ON/OFFを変更する
                ViewModel.Continuos.Command.Execute();

                // After the command runs, the handler detaches, so later toggles of this switch no
                // longer reach the view model until OnViewCreated subscribes again. Turning the
                // switch on, or off while IsPrinted is true or the program menu is visible, does
                // nothing and leaves the handler attached.
                toggleSw_Continuous.CheckedChange -= ToggleSw_Continuous_CheckedChange;
            }
        }

        /// <summary>
        /// Separation switching
        /// </summary>
        private void ToggleSw_Tape_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Runs on every change, on or off. The checked state in e is never read.
            ViewModel.PrintProgram.TapeSorter.Command.Execute();
        }

        /// <summary>
        /// Separation switching
        /// </summary>
        private void ToggleSw_Paper_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Like the tape switch, the paper-sorter command runs on each toggle in either
            // direction.
            ViewModel.PrintProgram.PaperSorter.Command.Execute();
        }
    }
}
