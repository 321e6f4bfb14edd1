/*
 * Drawer menu fragment, shown in navigation_frame of the main container. It registers itself as
 * the navigation view's item listener and writes the installed version name into the version
 * item's title. Download, upload, label edit and licence each run the matching view model command
 * and then close the drawer through IDrawerActivity. Any other item, such as the version entry, is
 * consumed with no action and leaves the drawer open.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Google.Android.Material.Navigation;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.ViewModels.Menu;

namespace AlveLia.Droid.Views.Menu
{
    [MvxFragmentPresentation(typeof(MainContainerViewModel), Resource.Id.navigation_frame)]
    public class MenuFragment : BaseFragment<MenuViewModel>, NavigationView.IOnNavigationItemSelectedListener
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_menu;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var navigationView = view.FindViewById<NavigationView>(Resource.Id.main_content_navigation_view);
            navigationView.SetNavigationItemSelectedListener(this);
            var version = navigationView.Menu.FindItem(Resource.Id.nav_menu_version);
            var pinfo = this.Context.PackageManager.GetPackageInfo(this.Context.PackageName, 0);
            // The title becomes the Version string, two spaces, then the package's version name
            // from the package manager.
            version.SetTitle(GetString(Resource.String.Version) + "  " + pinfo.VersionName);
            return view;
        }

        public bool OnNavigationItemSelected(IMenuItem menuItem)
        {
            switch (menuItem.ItemId)
            {
                case Resource.Id.nav_menu_download:
                    ViewModel.DownloadCommand.Execute();
                    break;
                case Resource.Id.nav_menu_upload:
                    ViewModel.UploadCommand.Execute();
                    break;
                case Resource.Id.nav_menu_labelEdit:
                    ViewModel.EditLabelCommand.Execute();
                    break;
                case Resource.Id.nav_menu_licence:
                    ViewModel.LicenceCommand.Execute();
                    break;
                default:
                    return true;
            }

            (Activity as Helpers.IDrawerActivity)?.DrawerLayout.CloseDrawers();
            return true;
        }
    }
}
