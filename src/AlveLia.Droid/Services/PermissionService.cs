/*
 * Asks for storage read and write permissions from the fragment in mainContainer, so the answer
 * arrives in that fragment's permission callback.
 */
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views.Fragments;
using AlveLia.Core.Services;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Services
{
    internal class PermissionService : IPermissionService
    {
        /// <summary>
        /// Permission results arrive through a callback separate from activity results, so sharing
        /// the value 1 with FileService.REQUEST_CODE_SELECT_DIR does not mix them up.
        /// </summary>
        public const int REQUEST_CODE_STORAGE_PERMISSION = 1;
        public void RequestStoragePermission()
        {
            var mvxAndroidCurrentTopActivity = Mvx.IoCProvider?.Resolve<IMvxAndroidCurrentTopActivity>();
            var fragmentManager = (mvxAndroidCurrentTopActivity.Activity as MainContainerActivity).SupportFragmentManager;
            var cnt = fragmentManager.FindFragmentById(Resource.Id.mainContainer);

            cnt.RequestPermissions(
                new[] { Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ReadExternalStorage },
                REQUEST_CODE_STORAGE_PERMISSION);
        }
    }
}
