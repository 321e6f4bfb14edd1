/*
 * Shows a help detail page in the main container as a back-stack entry, setting only the activity
 * title and a close-icon action bar. No messages, images or extra views are wired up here.
 */
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using FFImageLoading.Cross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.ViewModels.Help;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.ViewModels.Main;

namespace AlveLia.Droid.Views.Help
{
    /// <summary>
    /// Places the fragment in mainContainer of the MainContainerViewModel host, adds it to the back
    /// stack, and uses the inclusive pop flag when the presenter pops the back stack.
    /// </summary>
    [MvxFragmentPresentation(
        typeof(MainContainerViewModel),
        Resource.Id.mainContainer,
        addToBackStack: true,
        popBackStackImmediateFlag: MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.Inclusive)]
    public class HelpDetailDiscardMasterFragment : BaseFragment<HelpDetailDiscardMasterViewModel>
    {
        
        protected override int FragmentLayoutId => Resource.Layout.fragment_help_detail_discard_master;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The base call comes first so the shared fragment setup is done before the title and
            // action bar are changed.
            base.OnViewCreated(view, savedInstanceState);
            Activity.Title = Core.Properties.Resources.TaStr0176;
            SetActionBarStyle(true, false, ActionBarStyleType.CloseIcon);
        }

        
    }
}
