/*
 * Configures MvvmCross for the Android app: it registers the platform implementations of the Core
 * service interfaces, prepares the app's folders on device storage, and adds custom binding names
 * for Android widgets. InitializeFirstChance does the registrations first, because the folder
 * steps resolve IFileService from the same container. Folder failures are logged rather than
 * thrown, so startup continues, but steps after the failing one are skipped.
 */
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Widget;
using ImageViews.Photo;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.ViewModels;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using AlveLia.Droid.Services;

namespace AlveLia.Droid
{
    public class Setup : MvxAndroidSetup<Core.App>
    {
        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            // Returns a new list holding the same assemblies as the base, so no extra view
            // assemblies are added.
            get { return new List<Assembly>(base.AndroidViewAssemblies); }
        }

        protected override void InitializeFirstChance()
        {
            LogModel.WriteLog("Start");

            base.InitializeFirstChance();

            // Each factory runs on the first resolve of its interface, and that instance is
            // returned from then on.
            Mvx.IoCProvider.RegisterSingleton<IUsbService>(() => new UsbService());
            Mvx.IoCProvider.RegisterSingleton<IUsbObserverService>(() => new UsbObserverService());
            Mvx.IoCProvider.RegisterSingleton<IFileService>(() => new FileService());

            Mvx.IoCProvider.RegisterSingleton<IDialogService>(() => new DialogService());
            Mvx.IoCProvider.RegisterSingleton<IToastService>(() => new ToastService());
            Mvx.IoCProvider.RegisterSingleton<INotificationService>(() => new NotificationService());
            Mvx.IoCProvider.RegisterSingleton<IPermissionService>(() => new PermissionService());
            Mvx.IoCProvider.RegisterSingleton<IErrorManagementService>(() => new ErrorManagementService());
            Mvx.IoCProvider.RegisterSingleton<IGcService>(() => new GcService());
            Mvx.IoCProvider.RegisterSingleton<ILocalizeService>(() => new LocalizeService());
            Mvx.IoCProvider.RegisterSingleton<IAppOperationService>(() => new AppOperationService());
            Mvx.IoCProvider.RegisterSingleton<IFragmentService>(() => new FragmentService());
            Mvx.IoCProvider.RegisterSingleton<IDebugService>(() => new DebugService());
          

            try
            {
                // Runs after registration, so this resolve creates the shared FileService instance
                // that the folder helpers reuse.
                Mvx.IoCProvider.Resolve<IFileService>().CreateAppProgramFile();

                CreateFolderInRamAppFolder(Resources.FolderImport);
                CreateFolderInRamAppFolder(Resources.FolderDocument);
                CreateFolderInRamAppFolder(Resources.FolderManual);

                // Runs after the three RAM folders exist, so any copy into them finds its folder
                // already in place.
                Mvx.IoCProvider.Resolve<IFileService>().CopyHowToUseFilesProjectToTablet();


                CreateFolderInSdAppFolder(Resources.FolderImport);
            }
            catch (System.Exception ex)
            {
                // Logged only, so startup goes on. Because all steps share one try, a failure
                // skips every later one; for example, a failed copy leaves the SD Import folder
                // uncreated.
                LogModel.WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Builds the folder path under the RAM files root that GetRamFilesPath returns and creates
        /// the folder only when it is missing.
        /// </summary>
        private void CreateFolderInRamAppFolder(string folderName)
        {
            try
            {
                string ramFilesPath = Mvx.IoCProvider.Resolve<IFileService>().GetRamFilesPath();
                string path = System.IO.Path.Combine(ramFilesPath, folderName);
                if (!System.IO.Directory.Exists(path))
                {
                    // Also creates any missing parent folders on the path.
                    System.IO.Directory.CreateDirectory(path);
                }
            }
            catch (System.Exception ex)
            {
                // Passes the error up to InitializeFirstChance, whose catch logs it.
                throw ex;
            }
        }

        /// <summary>
        /// Works like the RAM helper but is rooted at the path GetSdFilesPath returns.
        /// </summary>
        private void CreateFolderInSdAppFolder(string folderName)
        {
            try
            {
                string appDataFilesPath = Mvx.IoCProvider.Resolve<IFileService>().GetSdFilesPath();
                string path = System.IO.Path.Combine(appDataFilesPath, folderName);
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // The base call comes first so the standard MvvmCross target bindings stay registered,
            // and the names below are added on top.
            base.FillTargetFactories(registry);
            // Each factory ties a binding name to a widget type; a layout binding with that name
            // on a matching view gets a new target binding that wraps the view.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<TextView>("CustomTextView", (textView) => new CustomBindings.CustomTextViewTargetBinding(textView))
            );
            registry.RegisterFactory(
                new MvxCustomBindingFactory<LinearLayout>("CustomBackground", (layout) => new CustomBindings.CustomLayoutBackgoundTargetBinding(layout))
            );
            registry.RegisterFactory(
                new MvxCustomBindingFactory<PhotoView>("CustomPhotoView", (photoView) => new CustomBindings.CustomPhotoViewTargetBinding(photoView))
            );
            registry.RegisterFactory(
                new MvxCustomBindingFactory<Button>("CustomButton", (button) => new CustomBindings.CustomButtonTargetBinding(button))
            );
            registry.RegisterFactory(
                new MvxCustomBindingFactory<ImageButton>("CustomImageButton", (imageButton) => new CustomBindings.CustomImageButtonTargetBinding(imageButton))
            );
            registry.RegisterFactory(
                new MvxCustomBindingFactory<ImageView>("CustomImagePath", (imageView) => new CustomBindings.CustomImageViewTargetBinding(imageView))
            );
        }
    }
}
