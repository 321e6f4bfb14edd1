/*
 * Routes error reports to a help screen. When the app is in the foreground it either refreshes an
 * already open help screen through a messenger message or navigates to HelpViewModel with the
 * error info. When it is in the background it only sets a flag on HelpViewModel. Before leaving a
 * normal screen it saves that fragment's tag on MainApplication, and CloseErrorDisplay later
 * publishes that saved tag so the screen can be restored.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using AlveLia.Core.Messages;
using AlveLia.Core.Services;
using AlveLia.Core.ViewModels;
using AlveLia.Core.ViewModels.Menu;

namespace AlveLia.Droid.Services
{
    internal class ErrorManagementService : IErrorManagementService
    {
        /// <summary>
        /// Set only as a side effect of IsHelpFragment, so it reflects the screen as of the last
        /// call to that method.
        /// </summary>
        private bool isHelpFragment = false;
        public void ShowErrorDisplay(Core.Models.ErrorInfo errInfo)
        {
            Core.Models.LogModel.WriteLog("スタート！");
            MainApplication mainApplication = MvxAndroidApplication.Instance as MainApplication;
            var lifecycleCallback = mainApplication.LifecycleCallback;
            if (!lifecycleCallback.IsAppBackground())
            {
                Core.Models.LogModel.WriteLog("バックグラウンドではない");
                // IsHelpFragment always runs first here, even though the && short-circuits, so the
                // isHelpFragment field is refreshed before the branch below reads it. A
                // help-detail screen skips saving the tag but still falls through to navigation,
                // because the field stays false for it.
                if (!IsHelpFragment() && !IsHelpDetailFragment())
                {
                    Core.Models.LogModel.WriteLog("エラー画面ではない");

                    // Skipped on help screens so that the saved tag keeps pointing at the screen
                    // the user came from.
                    mainApplication.CurrentFragment = GetCurrentFragment()?.Tag;
                }

                if (isHelpFragment)
                {
                    Core.Models.LogModel.WriteLog("エラー画面更新");

                    var messenger = Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>();
                    messenger?.Publish(new ErrorUpdateMessage(errInfo));
                }
                else
                {
                    Core.Models.LogModel.WriteLog("エラー画面に遷移");

                    var navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
                    navigationService.Navigate<HelpViewModel, Core.Models.ErrorInfo>(errInfo);
                }
            }
            else
            {
                Core.Models.LogModel.WriteLog("バックグラウンド中のエラー");

                // The error info is not kept here; only the flag records that an error arrived
                // while the app was hidden.
                HelpViewModel.IsNeedNavigateByParam = true;
            }
        }

        public void CloseErrorDisplay()
        {
            Core.Models.LogModel.WriteLog("スタート！");
            MainApplication mainApplication = MvxAndroidApplication.Instance as MainApplication;
            var lifecycleCallback = mainApplication.LifecycleCallback;
            if (!lifecycleCallback.IsAppBackground())
            {
                Core.Models.LogModel.WriteLog("バックグラウンドではない");

                // Publishes the tag saved by ShowErrorDisplay, which may be null if no fragment
                // was found then. A close request while in the background publishes nothing.
                ErrorCloseMessage.Publish(this, mainApplication.CurrentFragment);
            }
            else
            {
                Core.Models.LogModel.WriteLog("バックグラウンド中のエラー解除");
            }
        }

        /// <summary>
        /// Any failure, for example when the top activity is not a MainContainerActivity, ends in
        /// the catch and yields null, so callers treat it as no fragment.
        /// </summary>
        private Fragment GetCurrentFragment()
        {
            try
            {
                var mvxAndroidCurrentTopActivity = Mvx.IoCProvider?.Resolve<IMvxAndroidCurrentTopActivity>();
                var fragmentManager = (mvxAndroidCurrentTopActivity.Activity as Views.Main.MainContainerActivity).SupportFragmentManager;
                return fragmentManager.FindFragmentById(Resource.Id.mainContainer);
            }
            catch
            {
                return null;
            }
        }

        public bool IsHelpFragment()
        {
            var result = false;
            isHelpFragment = false;
            var cnt = GetCurrentFragment();
            if (cnt == null)
            {
                return result;
            }
            // Help-detail tags do not end with this suffix, so the two checks below never match
            // the same fragment.
            if (cnt.Tag.EndsWith("HelpFragment"))
            {
                isHelpFragment = true;
                result = true;
            }
            
            return result;
        }

        public bool IsHelpDetailFragment()
        {
            var result = false;
            var cnt = GetCurrentFragment();
            if (cnt == null)
            {
                return result;
            }
            if (cnt.Tag.EndsWith("HelpDetailChangeInkFragment")
                || cnt.Tag.EndsWith("HelpDetailChangeMasterFragment")
                || cnt.Tag.EndsWith("HelpDetailDiscardMasterFragment"))
            {
                result = true;
            }

            return result;
        }
    }
}
