/*
 * Shows the bind screen in the right-hand frame of the main container and turns the continuous
 * switch into a one-shot trigger. Once the view is created, it sets the activity title and the
 * blue toolbar, then listens to the switch. The first time the switch is turned on, it runs the
 * view model's continuous command and detaches its own listener.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Views.Print
{
    /// <summary>
    /// The true third argument asks MvvmCross to add this fragment to the back stack.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.fragmentRightFrame, true)]
    public class BindFragment : BaseFragment<BindViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_bind;

        private SwitchCompat toggleSw_Continuous;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Activity.Title = ((MainContainerActivity)Activity).PrintModeDisplayTitle;
            SetActionBarStyle(true, true, ActionBarStyleType.BlueBack);

            toggleSw_Continuous = (SwitchCompat)view.FindViewById(Resource.Id.toggleSw_Continuous);
            if (toggleSw_Continuous != null)
            {
                toggleSw_Continuous.CheckedChange += ToggleSw_Continuous_CheckedChange;
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            toggleSw_Continuous.CheckedChange -= ToggleSw_Continuous_CheckedChange;

        }

        private void ToggleSw_Continuous_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Turning the switch off does nothing; only the on state runs the command.
            if (e.IsChecked)
            {
                ViewModel.Continuos.Command.Execute();
                toggleSw_Continuous.CheckedChange -= ToggleSw_Continuous_CheckedChange;
            }
        }
    }
}
