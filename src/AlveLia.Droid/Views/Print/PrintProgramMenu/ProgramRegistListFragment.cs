/*
 * Program list screen whose title depends on which confirmation flow opened it. The view model's
 * ViewId picks one of three core resource titles, and the action bar uses the white-back style.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AlveLia.Core.Models;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Print.PrintProgramMenu;

namespace AlveLia.Droid.Views.Print.PrintProgramMenu
{
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.mainContainer, AddToBackStack = true)]
    public class ProgramRegistListFragment : BaseFragment<ProgramRegistListViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.view_program_list_screen;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Any other ViewId matches no case and leaves the activity title unchanged, so the
            // screen keeps whatever title the previous screen set.
            switch (ViewModel.ViewId)
            {
                // Entry, read and request confirmations each get their own title, and the request
                // case uses a numbered resource string.
                case ViewId.USER_CONFIRM_ENTRY_004:
                    {
                        Activity.Title = Core.Properties.Resources.ConfirmTitleEntry;
                        break;
                    }
                case ViewId.USER_CONFIRM_READ_003:
                    {
                        Activity.Title = Core.Properties.Resources.ConfirmTitleRead;
                        break;
                    }
                case ViewId.USER_CONFIRM_REQUEST_002:
                    {
                        Activity.Title = Core.Properties.Resources.TaStr0200;
                        break;
                    }
            }

            // Actionbarスタイルをセットする
            SetActionBarStyle(true, false, ActionBarStyleType.WhiteBack);
        }

        public override void OnResume()
        {
            base.OnResume();
        }

    }
}
