/*
 * Shared base for screens: services are resolved from the MvvmCross IoC container on each use, the
 * back and home commands publish messages, and printer state queries go through AskState. AskState
 * raises at most one background notification, through a static flag shared by all screens, until
 * CancelNotify clears it. Subscriptions made with On live until ViewDestroy disposes them, while
 * Once drops its own subscription on the first message. The generic subclass adds Prepare for
 * screens that receive a navigation parameter.
 */
using System;
using System.Collections.Generic;
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using AlveLia.Core.ViewModels.Menu;
using AlveLia.Core.ViewModels.Print;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace AlveLia.Core.ViewModels
{
    /// <summary>
    /// 画面の共通処理
    /// </summary>
    public abstract class BaseViewModel : MvxViewModel
    {
        /// <summary>
        /// One tag for posting and cancelling, so CancelNotify removes the same notification
        /// AskState posted.
        /// </summary>
        const string NotifyTag = "printer_error";

        // バックグラウンドのエラーを通知済み
        static bool isNotified;

        /// <summary>
        /// Filled by On and emptied by ViewDestroy, so handlers stop once the view is destroyed.
        /// </summary>
        readonly List<MvxSubscriptionToken> tokens = new List<MvxSubscriptionToken>();

        /// <summary>
        /// Looked up on every call; Nav, Messenger and Setting below are likewise read afresh each
        /// time, not cached.
        /// </summary>
        protected static T Get<T>() where T : class => Mvx.IoCProvider.Resolve<T>();
        protected static IMvxNavigationService Nav => Get<IMvxNavigationService>();
        protected static IMvxMessenger Messenger => Get<IMvxMessenger>();
        protected static ScanPrintSetting Setting => ScanPrintSetting.Current;

        /// <summary>
        /// 1画面戻る
        /// </summary>
        public IMvxCommand BackCommand => new MvxCommand(() => Messenger.Publish(new BackMessage(this)));

        /// <summary>
        /// ホームへ
        /// </summary>
        public IMvxCommand GoHomeCommand => new MvxCommand(() => HomeMessage.Publish(this));

        /// <summary>
        /// プリンターがアイドルか問い合わせる
        /// </summary>
        public bool IsPrinterIdleState() => AskState(out var s) == StatusCode.Success && s.IsIdle;

        /// <summary>
        /// プリンターがまだエラーを報告しているか
        /// </summary>
        public static bool IsExsistErrorOrRecovery()
        {
            // The status code is ignored: only whether the state still carries an Error decides
            // the result, and no notification is raised here.
            GalsavoApi.GetStateSequence(out var s);
            return s.Error != null;
        }

        public RequestValue.PrinterMode GetPrinterModeByScanPrintSetting() => Setting.Mode;

        public void ResetSettingsForRescan() => Setting.ResetForRescan();

        public override void ViewDestroy(bool viewFinishing = true)
        {
            tokens.ForEach(t => t.Dispose());
            tokens.Clear();
        }

        /// <summary>
        /// 画面が破棄されるまでメッセージを受ける
        /// </summary>
        protected void On<T>(Action<T> action) where T : MvxMessage => tokens.Add(Messenger.SubscribeOnMainThread(action));

        /// <summary>
        /// メッセージを1回だけ受ける
        /// </summary>
        protected static void Once<T>(Action<T> action) where T : MvxMessage
        {
            // Declared before subscribing so the handler can dispose its own subscription; the
            // strong reference matters because nothing else holds the lambda, so a weak
            // subscription could be collected before any message arrives.
            MvxSubscriptionToken token = null;
            token = Messenger.SubscribeOnMainThread<T>(m =>
            {
                // Unsubscribing before running action keeps a same-type message published inside
                // action from reaching this handler again.
                token.Dispose();
                action(m);
            }, MvxReference.Strong);
        }

        /// <summary>
        /// 状態を問い合わせる(バックグラウンドで起きたエラーは通知)
        /// </summary>
        protected static StatusCode AskState(out PrinterState s)
        {
            var code = GalsavoApi.GetStateSequence(out s);
            // isNotified is static, so only the first error seen while
            // HelpViewModel.IsNeedNavigateByParam is true is posted; later errors stay silent
            // until CancelNotify. The code is returned either way.
            if (s.Error != null && HelpViewModel.IsNeedNavigateByParam && !isNotified)
            {
                isNotified = true;
                Get<INotificationService>().NotifyFromBackground(NotifyTag, s.Error.Title, s.Error.Message);
            }
            return code;
        }

        /// <summary>
        /// エラー通知を消す
        /// </summary>
        protected static void CancelNotify()
        {
            isNotified = false;
            Get<INotificationService>().CancelNotify(NotifyTag);
        }

        /// <summary>
        /// 印刷モードを始める
        /// </summary>
        protected static void StartMode(RequestValue.PrinterMode mode)
        {
            ScanPrintSetting.Start(mode);
            Nav.Navigate<WaitViewModel>();
        }

        protected static void ShowConnectError() => Get<IDialogService>().ShowButtonDialog(Resources.ConnectErrorTitle,
            Resources.ConnectErrorMessage, null, Resources.Ok, DialogModel.DialogType.ConnectError);

        protected static void Toast(string text) => Get<IToastService>().ShowToast(text);
    }

    /// <summary>
    /// 引数のある画面
    /// </summary>
    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter>
    {
        /// <summary>
        /// MvvmCross passes the navigation parameter here before the screen is initialized.
        /// </summary>
        public abstract void Prepare(TParameter parameter);
    }
}
