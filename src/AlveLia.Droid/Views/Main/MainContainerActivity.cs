/*
 * Single host activity for the main screens: fragments are shown in the mainContainer view, and a
 * navigation drawer sits beside them, driven by a toolbar drawer toggle. The constructor
 * subscribes to messenger messages that let view models trigger a real back navigation, pop to a
 * named fragment, or return to a named back-stack entry after an error is cleared; OnDestroy
 * disposes these tokens. Toolbar navigation clicks go through Toolbar_NavigationClick, which picks
 * an action from the activity title and the current fragment's exact type. Most of those paths end
 * in PopBackStack, often with a count from GetCountToBackToFragment. The hardware back key only
 * closes an open drawer, and a touch outside the PDL button closes the program print menu.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Content.Res;
using Android.Views;
using Android.Views.InputMethods;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.AppCompat;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using AndroidX.DrawerLayout.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using static AndroidX.AppCompat.Widget.Toolbar;
using Android.App;
using Acr.UserDialogs;
using AlveLia.Core.ViewModels;
using AlveLia.Core.ViewModels.Main;
using AlveLia.Core.Messages;
using AlveLia.Core.Services;
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Properties;
using AlveLia.Core.Models;
using AlveLia.Droid.Views.Helpers;
using AlveLia.Droid.Views.Print;
using AlveLia.Droid.Views.Help;
using Android.Graphics;
using Android.Widget;
using Java.Lang;
using AlveLia.Core.ViewModels.Help;

namespace AlveLia.Droid.Views.Main
{
    public class MainContainerActivity : BaseActivity<MainContainerViewModel>, IDrawerActivity
    {
        /// <summary>
        /// Menu captured in OnCreateOptionsMenu and null until then, which is why the toolbar
        /// visibility helpers reach it through ?.
        /// </summary>
        public IMenu ActionBarMenu;  
        /// <summary>
        /// The three tokens keep the messenger subscriptions alive for the activity's lifetime, and
        /// OnDestroy disposes them.
        /// </summary>
        MvxSubscriptionToken _subscriptionBackToken;
        MvxSubscriptionToken _subscriptionPopBackStackToken;
        MvxSubscriptionToken _subscriptionErrorCloseToken;
        protected override int ActivityLayoutId => Resource.Layout.activity_main_container;
        public DrawerLayout DrawerLayout { get; private set; }
        /// <summary>
        /// Created in SetupDrawerLayout during OnCreate. OnResume and OnPause check it for null,
        /// but OnConfigurationChanged uses it directly.
        /// </summary>
        public MvxActionBarDrawerToggle DrawerToggle { get; private set; }
        // PDLのタイトルのため、保存用
        public string PrintModeDisplayTitle = "";
        /// <summary>
        /// Written by UploadFragment with the title it shows and read back by WaitdataFragment, so
        /// the waiting screen carries the same title.
        /// </summary>
        public string BackupRestoreDisplayTitle = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainContainerActivity()
        {
            // Subscribed in the constructor, before OnCreate, with delivery on the main thread, so
            // each handler can touch fragments and views directly.
            _subscriptionBackToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<BackMessage>((m) =>
            {
                // Calls the base implementation because this class's own OnBackPressed only closes
                // the drawer; this message is what actually performs a system back.
                base.OnBackPressed();
            });

            _subscriptionPopBackStackToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<PopBackStackMessage>((m) =>
            {
                // Only ProgramPrintSetting maps to a name. For any other ViewId the name stays
                // empty, and every string contains the empty string, so GetCountToBackToFragment
                // matches the entry at index 0 and returns entryCnt - 1.
                var name = "";
                switch (m.ViewId)
                {
                    case ViewId.ProgramPrintSetting:
                        name = "PrintContainerFragment";
                        break;
                }
                // Worked case: with entries [A, PrintContainerFragment, X, Y], the match at index
                // 1 gives 4 - (1 + 1) = 2, so Y and X are popped and PrintContainerFragment's
                // entry is on top again.
                int backCnt = this.GetCountToBackToFragment(name);
                this.PopBackStack(backCnt);
            });

            // エラー解除はエラー前の画面まで戻る(上のヘルプ、詳細画面を閉じる)
            _subscriptionErrorCloseToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<ErrorCloseMessage>((m) =>
            {
                // Flag 0 is not inclusive: every entry above the one named m.FragmentName is
                // popped at once, and that entry stays.
                SupportFragmentManager.PopBackStackImmediate(m.FragmentName, 0);
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _subscriptionBackToken?.Dispose();
            _subscriptionPopBackStackToken?.Dispose();
            _subscriptionErrorCloseToken?.Dispose();
        }

        protected override void OnCreate(Bundle bundle)
        {
            LogModel.WriteLog("Start");
            base.OnCreate(bundle);

            // DrawerLayout must be found before SetupDrawerLayout, which builds the toggle on it.
            // SyncState then matches the toggle icon to the drawer's current open or closed state.
            DrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            SetupDrawerLayout();
            DrawerToggle.SyncState();

            // The bundle is null only on a first creation, not when the activity is rebuilt from
            // saved state.
            if (bundle == null)
            {
                ViewModel.ShowMenuCommand.Execute();
            }

            // Acr.UserDialogs needs the current activity before any of its dialogs can be shown.
            UserDialogs.Init(this);
            Toolbar.NavigationClick += Toolbar_NavigationClick;

            // ボタンメッセージ用
            var mainContainer = FindViewById<ViewGroup>(Resource.Id.mainContainer);
            // With a non-null root, Inflate attaches the toast layout to mainContainer and returns
            // that root, so toastView is mainContainer itself, and tvToast is found inside it.
            var toastView = LayoutInflater.Inflate(Resource.Layout.toast_view, mainContainer);
            var tvToast = toastView.FindViewById<TextView>(Resource.Id.tvToast);
            Mvx.IoCProvider.Resolve<IToastService>().SetToastView(toastView, tvToast);

            // SetSupportActionBarを行っているThemeでタグ部のサイズを調整
            SetTitleTextSize();
        }
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // The base dispatch runs first so the touch still reaches its views. Its result is
            // discarded, and the method returns false.
            base.DispatchTouchEvent(ev);
            if (ev.Action.Equals(MotionEventActions.Down))
            {
                // Only a finger-down while a PrintContainerFragment is current checks the program
                // print menu; the event's X and Y are truncated to int.
                var fragment = this.GetCurrFragment() as PrintContainerFragment;
                if (fragment != null)
                {
                    this.CloseProgramPrintMenu(fragment, (int)ev.GetX(), (int)ev.GetY());
                }
            }
            return false;
        }

        /// <summary>
        /// ツールバーのNavigationClickEvent
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void Toolbar_NavigationClick(object sender, NavigationClickEventArgs e)
        {
            // Does nothing while DialogModel reports a showing dialog or
            // HelpDetailChangeMasterViewModel reports a showing master annex.
            if (DialogModel.IsShowingDialog || HelpDetailChangeMasterViewModel.IsShowingMasterAnnex)
            {
                return;
            }

            //戻るボタンを押下した場合の画面遷移を行う

            var fragment = this.GetCurrFragment();
            // The branch is chosen by the activity title. TaStr0050 is the title that MainFragment
            // sets, so on that screen the navigation button opens or closes the drawer instead of
            // going back.
            if (Title.Equals(Core.Properties.Resources.TaStr0050))
            {
                //MainFragment
                LogModel.WriteLog("アプリ設定");
                if (DrawerLayout != null && DrawerLayout.IsDrawerOpen(GravityCompat.Start))
                {
                    DrawerLayout.CloseDrawers();
                }
                else
                {
                    DrawerLayout.OpenDrawer(GravityCompat.Start);

                    // Child 1 of the DrawerLayout is taken as the drawer panel that holds the
                    // navigation view. Menu items 0 and 1 are enabled or disabled together.
                    var menu = DrawerLayout.GetChildAt(1);
                    var navigationView = menu.FindViewById<Google.Android.Material.Navigation.NavigationView>(Resource.Id.main_content_navigation_view);
                    var menuN = navigationView.Menu;
                    IMenuItem downCommand = menuN.GetItem(0);
                    IMenuItem upCommand = menuN.GetItem(1);

                    // The cast assumes the current fragment is a MainFragment whenever the title
                    // is TaStr0050. Both items are disabled only while its view model reports
                    // TcpDisconnect.
                    if (((MainFragment)fragment).ViewModel.ConnectErrorType == ConnectErrorType.TcpDisconnect)
                    {
                        downCommand.SetEnabled(false);
                        upCommand.SetEnabled(false);
                    }
                    else
                    {
                        downCommand.SetEnabled(true);
                        upCommand.SetEnabled(true);
                    }
                }
            }
            else
            {
                //HomeFragmant以外
                LogModel.WriteLog("戻る操作：" + fragment.GetType().Name);

                // Exact type comparisons are used here and below, so a subclass of a listed
                // fragment falls through to a later branch.
                if (fragment.GetType() == typeof(PrintContainerFragment))
                {
                    var printFragment = (PrintContainerFragment)fragment;

                    // Continuous mode pops two entries instead of one. ProgramPrint then also
                    // publishes ResetSubscriptionTokenMessage.
                    var backCnt = printFragment.ViewModel.Continuos.IsOn ? 2 : 1;
                    PopBackStack(backCnt);
                    if (printFragment.ViewModel.ViewId == ViewId.ProgramPrint)
                    {
                        Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ResetSubscriptionTokenMessage(this));
                    }
                }
                else if (fragment.GetType() == typeof(ReadyFragment))
                {
                    //Hide back button
                    return;
                }
                else if (Title.Contains(Core.Properties.Resources.TaStr0053))
                {
                    //スキャン　
                    if (fragment.GetType() == typeof(PreviewFragment))
                    {
                        // A press on a preview screen is dropped unless the printer is idle, so
                        // the stack is left as it is while printing.
                        if (!ViewModel.IsPrinterIdleState())
                        {
                            return;
                        }
                        var previewFragment = (PreviewFragment)fragment;

                        // プリンター状態監視を停止した場合、戻るが出るのでそれを消す
                        BackWaitView(previewFragment.ViewModel.GetPrinterModeByScanPrintSetting());

                        // Returns the number of entries above the first entry whose name contains
                        // ScanFragment, so the pop lands on that entry.
                        var backCnt = GetCountToBackToFragment("ScanFragment");
                        PopBackStack(backCnt);
                    }
                    else
                    {
                        // プリンター状態監視をとめないBindFragmentは、WaitFragmentに戻らないので、ここで戻している
                        PopBackStack(1);
                    }
                }
                else if (Title.Contains(Core.Properties.Resources.TaStr0056))
                {
                    //デジタイズ　
                    if (fragment.GetType() == typeof(DigitizePreviewFragment))
                    {
                        if (!ViewModel.IsPrinterIdleState())
                        {
                            return;
                        }
                        var digitizePreviewFragment = (DigitizePreviewFragment)fragment;

                        // プリンター状態監視を停止した場合、戻るが出るのでそれを消す
                        BackWaitView(digitizePreviewFragment.ViewModel.GetPrinterModeByScanPrintSetting());

                        // 状態監視完了　メッセージ送信
                        Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new StopSubscriptionTokenMessage(this));

                        var backCnt = GetCountToBackToFragment("ScanFragment");
                        PopBackStack(backCnt);
                    }
                    else if (fragment.GetType() == typeof(TwocolorPreviewFragment))
                    {
                        if (!ViewModel.IsPrinterIdleState())
                        {
                            return;
                        }

                        var twocolorPreviewFragment = (TwocolorPreviewFragment)fragment;

                        // プリンター状態監視を停止した場合、戻るが出るのでそれを消す
                        BackWaitView(twocolorPreviewFragment.ViewModel.GetPrinterModeByScanPrintSetting());

                        var backCnt = GetCountToBackToFragment("ScanFragment");
                        PopBackStack(backCnt);
                    }
                    else if (fragment.GetType() == typeof(BindFragment))
                    {
                        var bindFragment = (BindFragment)fragment;
                        if (bindFragment.ViewModel.ViewId == ViewId.Nup)
                        {
                            // 割り付けの場合は、数値キーボード入力後の再プレビュー対応
                            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ResetSubscriptionTokenMessage(this));
                        }
                        PopBackStack(1);
                    }
                    else
                    {
                        // プリンター状態監視をとめないBindFragmentは、WaitFragmentに戻らないので、ここで戻している
                        PopBackStack(1);
                    }
                }
                else if (Title.Equals(Core.Properties.Resources.TaStr0058))
                {
                    //レイアウトプレビュー　
                    if (fragment.GetType() == typeof(DuplexPreviewFragment))
                    {
                        if (!ViewModel.IsPrinterIdleState())
                        {
                            return;
                        }
                        var duplexPreviewFragment = (DuplexPreviewFragment)fragment;
                        // Rescan settings are reset before the back sequence and the pop.
                        duplexPreviewFragment.ViewModel.ResetSettingsForRescan();


                        // プリンター状態監視を停止した場合、戻るが出るのでそれを消す
                        BackWaitView(duplexPreviewFragment.ViewModel.GetPrinterModeByScanPrintSetting());

                        var backCnt = GetCountToBackToFragment("ScanFragment");
                        PopBackStack(backCnt);
                    }
                    else if (fragment.GetType() == typeof(ScanFragment))
                    {
                        var scanFragment = (ScanFragment)fragment;
                        // From the first sheet one pop is enough. Otherwise two entries are popped
                        // and the rescan settings are reset; PopBackStack only queues the pops, so
                        // the ScanFragment's view model is still called right after.
                        if (scanFragment.ViewModel.IsFirstPaper())
                        {
                            PopBackStack(1);
                        }
                        else
                        {
                            PopBackStack(2);
                            scanFragment.ViewModel.ResetSettingsForRescan();

                            // プリンター状態監視を停止した場合、戻るが出るのでそれを消す
                            BackWaitView(scanFragment.ViewModel.GetPrinterModeByScanPrintSetting());
                        }
                    }
                    else
                    {
                        PopBackStack(1);
                    }
                }
                else if (IsDetailDisplay(fragment))
                {
                    //ヘルプ画面 詳細表示
                    if (BaseViewModel.IsExsistErrorOrRecovery())
                    {
                        // 配置のエラーアイコンがあったらそのままもどる
                        PopBackStack(1);
                    }
                    else
                    {
                        // ない場合はエラーアイコンでもどる挙動を行う
                        ErrorCloseMessage.Publish(this, fragment.Tag);
                    }
                }
                else
                {
                    PopBackStack(1);

                }
            }
        }

        /// <summary>
        /// 戻るボタン挙動のための画面詳細確認
        /// </summary>
        /// <param name="fragment"></param>
        /// <returns></returns>
        private bool IsDetailDisplay(AndroidX.Fragment.App.Fragment fragment)
        {
            // 詳細画面
            return fragment.GetType() == typeof(HelpDetailChangeMasterFragment)
                || fragment.GetType() == typeof(HelpDetailDiscardMasterFragment)
                || fragment.GetType() == typeof(HelpDetailChangeInkFragment);
        }

        /// <summary>
        /// カレントのフラグメントを返す
        /// </summary>
        /// <returns></returns>
        private AndroidX.Fragment.App.Fragment GetCurrFragment()
        {
            var mng = this.SupportFragmentManager;
            // Returns null when no fragment is currently in mainContainer.
            return mng.FindFragmentById(Resource.Id.mainContainer);
        }

        /// <summary>
        /// Set ActionBar
        /// </summary>
        private void SetupDrawerLayout()
        {
            SupportActionBar?.SetDisplayHomeAsUpEnabled(true);

            // The two string resources are the accessibility descriptions for opening and closing
            // the drawer.
            DrawerToggle = new MvxActionBarDrawerToggle(this, DrawerLayout, Toolbar, Resource.String.drawer_menu_open_desc, Resource.String.drawer_menu_close_desc);
            // As a drawer listener, the toggle keeps its icon in step while the drawer slides.
            DrawerLayout.AddDrawerListener(DrawerToggle);
        }

        /// <summary>
        /// メニューの作成
        /// </summary>
        /// <param name="menu">メニューオブジェクト</param>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Resourcesはサイドメニューのもの
            MenuInflater.Inflate(Resource.Menu.main_toolbar_actions, menu);
            ActionBarMenu = menu;

            // 右上はいらない
            ActionBarMenu.GetItem(0).SetVisible(false);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// OptionMenuの処理
        /// </summary>
        /// <param name="item">MenuItemインスタンス</param>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // HomeボタンのId
                case Resource.Id.home:
                    // NullCheck付でFragmentを呼び出し
                    var fragment = GetCurrFragment();
                    // Any fragment whose type name contains PreviewFragment is covered. While the
                    // printer is not idle, Home is ignored, but the base class still receives the
                    // item.
                    if (fragment.GetType().ToString().Contains("PreviewFragment") && !ViewModel.IsPrinterIdleState())
                    {
                        // プレビューのホームが手前印刷中に出てしまい、戻ったりするので
                        break;
                    }

                    bool isAlertBox = true;

                    // Home asks with an alert box unless the current fragment is a
                    // TwocolorMenuFragment or DuplexMenuFragment.
                    if (fragment is TwocolorMenuFragment || fragment is DuplexMenuFragment)
                    {
                        isAlertBox = false;
                    }

                    ViewModel.HomeCommand.Execute(isAlertBox);
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
        protected override void OnResume()
        {
            if (DrawerToggle != null)
            {
                // Attaching here and detaching in OnPause keeps one handler per foreground period,
                // so repeated resumes do not stack handlers.
                DrawerToggle.DrawerOpened += this.HideSoftKeyboard;
            }

            base.OnResume();
        }

        protected override void OnPause()
        {
            if (DrawerToggle != null)
            {
                DrawerToggle.DrawerOpened -= this.HideSoftKeyboard;
            }

            base.OnPause();
        }

        /// <summary>
        /// back keyを無効
        /// </summary>
        public override void OnBackPressed()
        {
            // The back key only closes an open drawer and is otherwise swallowed. Real back
            // navigation goes through BackMessage or the toolbar.
            if (DrawerLayout != null && DrawerLayout.IsDrawerOpen(GravityCompat.Start))
            {
                DrawerLayout.CloseDrawers();
                return;
            }
            //Back key処理はAndroid側で制御するので、pressed処理を行わないで制御する
        }

        /// <summary>
        /// Configuration（言語、ネットワーク、タッチ操作等のシステム設定)の変更時
        /// </summary>
        /// <param name="newConfig">変更後の設定</param>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            DrawerToggle.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// HideSoftKeyboard
        /// </summary>
        public void HideSoftKeyboard()
        {
            // Public entry for callers that have no event. It shares the handler that OnResume
            // attaches to DrawerOpened.
            HideSoftKeyboard(this, EventArgs.Empty);
        }

        private void HideSoftKeyboard(object sender, EventArgs args)
        {
            // With no focused view there is no window token to hide the keyboard from, so nothing
            // is done.
            if (CurrentFocus != null)
            {
                var imm = (InputMethodManager)GetSystemService(InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);

                // アクセシビリティモードでこれをしないと、スクロールしちゃったりするので
                CurrentFocus.ClearFocus();
            }
        }

        public void SetVisibleToolBarButton(bool isVisible)
        {
            // Changes both the action item and the up indicator, while the next two methods each
            // change only one. Until OnCreateOptionsMenu has run, ?. skips the item, and only the
            // up indicator changes.
            ActionBarMenu?.GetItem(0).SetVisible(isVisible);
            SupportActionBar?.SetDisplayHomeAsUpEnabled(isVisible);
        }

        public void SetVisibleToolBarHomeButton(bool isVisible)
        {
            ActionBarMenu?.GetItem(0).SetVisible(isVisible);
        }

        public void SetVisibleToolDrawerMenu(bool isVisible)
        {
            SupportActionBar?.SetDisplayHomeAsUpEnabled(isVisible);
        }

        /// <summary>
        /// 呼び出し元と共有先での処理差分を調整
        /// PatternA = 呼び出し先が待機中みたいな状態状態監視停止しないもの対応
        /// </summary>
        /// <param name="printerMode">プリンターモード</param>
        private void BackWaitView(RequestValue.PrinterMode printerMode)
        {

            // TwoColor mode skips the back sequence. For any other mode, a failed
            // PreviewBackSequence publishes HomeMessage, and the caller still pops afterwards.
            if (printerMode != RequestValue.PrinterMode.TwoColor)
            {
                var statusCode = GalsavoApi.PreviewBackSequence();
                if (statusCode != StatusCode.Success)
                {
                    HomeMessage.Publish(this);
                    return;
                }
            }
        }

        /// <summary>
        /// PopBackStackの引数が0のときは何もしないので、1以上の値が来たときだけ戻る
        /// </summary>
        /// <param name="backCount">戻る数</param>
        private void PopBackStack(int backCount)
        {
            // Counts and names are logged before any pop, so the log shows the stack as it was.
            var entryCnt = SupportFragmentManager.BackStackEntryCount;

            LogModel.WriteLog("backCount=" + backCount.ToString());
            LogModel.WriteLog("entryCnt=" + entryCnt.ToString());

            // Zero or negative counts, and requests larger than the stack, do nothing; for
            // example, backCount 3 with 2 entries pops nothing.
            if (backCount >= 1 && entryCnt >= backCount)
            {
                LogModel.WriteLog("フラグメント一覧");
                for (int i = 0; i < entryCnt; i++)
                {
                    LogModel.WriteLog("フラグメント名 = " + SupportFragmentManager.GetBackStackEntryAt(i).Name);
                }

                // スキャンへ戻る場合、RequestReleaseOperationSequenceを実行する(戻る中に再スキャン可能になることがあるため)
                int backFlamentCnt = entryCnt - backCount;
                var entory = SupportFragmentManager.GetBackStackEntryAt(backFlamentCnt);

                // スキャンへ、戻る場合の判定が無いため、追加。
                LogModel.WriteLog("指定画面：" + entory.Name + " も含めて戻る");
                // The release sequence runs only when that deepest popped entry's name contains
                // ScanFragment. If the sequence fails, nothing is popped.
                if (entory.Name.Contains("ScanFragment") && GalsavoApi.RequestReleaseOperationSequence() != StatusCode.Success)
                {
                    // 回復操作が無い場合は、Popで戻らず、URせず帰る
                    return;
                }

                // Each call queues one pop of the top entry, so backCount calls remove the top
                // backCount entries.
                for (int i = 0; i < backCount; i++)
                {
                    SupportFragmentManager.PopBackStack();
                }
            }
        }

        /// <summary>
        /// 指定したフラグメントのBackCntを返す
        /// </summary>
        /// <param name="fragmentName">フラグメント名</param>
        /// <returns>マッチしなければ1</returns>
        private int GetCountToBackToFragment(string fragmentName)
        {
            // Starts at 1, so with no match or an empty stack the caller steps back once.
            int backCnt = 1;
            int entryCnt = SupportFragmentManager.BackStackEntryCount;

            LogModel.WriteLog("entryCnt=" + entryCnt.ToString() + ", 戻り先 = " + fragmentName);

            // Scans from the bottom (index 0) and stops at the first match. For example, 5 entries
            // with a match at index 2 gives 5 - 3 = 2, the entries above it.
            for (int i = 0; i < entryCnt; i++)
            {
                string name = SupportFragmentManager.GetBackStackEntryAt(i).Name;

                LogModel.WriteLog("IBackStackEntry.Name=" + name + ", i = " + i.ToString());

                if (name.Contains(fragmentName))
                {
                    backCnt = entryCnt - (i + 1);
                    break;
                }
            }

            LogModel.WriteLog("backCnt=" + backCnt.ToString());

            return backCnt;
        }

        // プログラムプリントの内容確認で違う箇所をタップされた場合の挙動
        private void CloseProgramPrintMenu(PrintContainerFragment f, int x, int y)
        {
            // Only acts while the program menu is showing. A tap outside btnChangePdl's visible
            // rectangle hides the menu, and a tap on the button leaves it as it is.
            if (f.ViewModel.PrintProgram.IsVisibleProgramMenu)
            {
                var pdlBtn = f.View.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxFrameControl>(Resource.Id.btnChangePdl);
                var rect = new Rect();
                pdlBtn.GetGlobalVisibleRect(rect);
                if (!rect.Contains(x, y))
                {
                    f.ViewModel.PrintProgram.IsVisibleProgramMenu = false;
                }
            }
        }

        // TitleのTextサイズを調整する
        private void SetTitleTextSize()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.mainToolbar);
            // When the toolbar is not found, toolbar?.ChildCount is null and i < null is false, so
            // the loop body never runs.
            for (int i = 0; i < toolbar?.ChildCount; i++)
            {
                View v = toolbar.GetChildAt(i);
                var t = v as AppCompatTextView;
                if (t != null)
                {
                    // Each direct AppCompatTextView child of the toolbar is set to 21 dip.
                    t.SetTextSize(Android.Util.ComplexUnitType.Dip, 21);
                }
            }
        }
    }
}
