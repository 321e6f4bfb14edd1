/*
 * Shows the app's native Android dialogs on the activity that MvvmCross reports as top-most, and
 * reports user choices through the MvvmCross messenger instead of return values. The text-edit,
 * administrator and button dialogs share the static DialogModel.IsShowingDialog flag: it is set
 * just before Show and cleared in each dialog's DismissEvent. The text-edit and button dialogs
 * refuse to open while the flag is set. The single-choice dialog keeps its result in the Info
 * field, which its button handlers update and publish. Button-dialog click handlers are chosen per
 * DialogType by GetEventHandlerForButtonDialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using AndroidX.AppCompat.App;
using AlveLia.Core.Messages;
using AlveLia.Core.ViewModels;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Messenger;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using System.Text;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views.InputMethods;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using MvvmCross.Navigation;
using AlveLia.Core.Services;

namespace AlveLia.Droid.Services
{
    /// <summary>
    /// ネイティブのダイアログ表示処理
    /// </summary>
    class DialogService : IDialogService
    {
        // ダイアログの情報
        DialogInfo Info;
        
        //イメージ文字列用パターン
        private const string Placeholder = "(img)";

        // ボタンダイアログのボタン位置
        private const int IDX_LEFT_BUTTON = 0;
        /// <summary>
        /// Indexes into the two-entry handler array from GetEventHandlerForButtonDialog; the left
        /// entry drives the btnCancel button and the right entry drives btnOk.
        /// </summary>
        private const int IDX_RIGHT_BUTTON = 1;


        /// <summary>
        /// 単一選択リストダイアログ
        /// </summary>
        /// <param name="selectIndex">初期選択位置</param>
        public void ShowSingleChoiceDialog(string title, string ok, string cancel, string[] items, int selectIndex, DialogId id)
        {
            // ネイティブのダイアログを表示する前にカレントアクティビティを設定
            var topActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            // AlertDialog.Builder needs an activity context rather than the application context,
            // so the top activity is looked up again on each call.
            var activ = topActivity.Activity;


            // Info starts as a cancel with the initial index. The handlers read the field when
            // clicked, so a later call that replaces Info also changes what an earlier open dialog
            // publishes.
            Info = new DialogInfo()
                {
                    Id = id,
                    IsOk = false,
                    Index = selectIndex,
                };


            // The item handler is empty, so a tap only moves the check mark; the chosen index is
            // read only when OK is pressed.
            new AlertDialog.Builder(activ, Resource.Style.DialogTheme)
                .SetTitle(title)
                .SetSingleChoiceItems(items, selectIndex, (s, e) => {
                })
                .SetPositiveButton(ok, (s, e) => {
                    Info.IsOk = true;
                    // The position is taken from the dialog's own list, so Index is the last
                    // checked item: for example, selectIndex 2 followed by a tap on item 0
                    // publishes 0.
                    Info.Index = ((AlertDialog)s).ListView.CheckedItemPosition;
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DialogCompleteMessage(Info));

                })
                .SetNegativeButton(cancel, (s, e) => {
                    // Cancel leaves Index at its previous value and publishes IsOk false.
                    Info.IsOk = false;
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DialogCompleteMessage(Info));
                })
                .Create()
                .Show();
        }

        public void ShowTextEditDialog(string dialogTitle, string text, int maxWordCount, DialogTextEditMessage message)
        {
            // Only one tracked dialog is open at a time: while the shared flag is set, the call is
            // dropped and nothing is published.
            if (DialogModel.IsShowingDialog)
            {
                return;
            }

            if (message == null)
            {
                // Without a caller-supplied message, a new one is created with this service as
                // sender. The same instance is filled and published by whichever button is
                // pressed.
                message = new DialogTextEditMessage(this);
            }
            

            // ネイティブのダイアログを表示する前にカレントアクティビティを設定
            var topActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var activ = topActivity.Activity;


            // ダイアログレイアウト取得
            var inflate = activ.LayoutInflater;
            // Inflated with no parent because the AlertDialog hosts the view through SetView.
            Android.Views.View view = inflate.Inflate(Resource.Layout.dialog_text_edit, null);

            // テキスト取得
            TextView titleText = view.FindViewById<TextView>(Resource.Id.tvTitle);
            titleText.Text = dialogTitle;
            EditText entryText = view.FindViewById<EditText>(Resource.Id.etInput);
            entryText.Text = text;

            // The first maxWordCount / 2 characters can count at most maxWordCount, since each
            // counts 1 or 2, so truncation keeps them unchecked: for example, a limit of 11 gives
            // 5 characters worth at most 10.
            int MAX_WORD_HALF_COUNT = maxWordCount / 2;
            TextView etCountText = view.FindViewById<TextView>(Resource.Id.etCountText);
            // Preset text is placed before the TextChanged handler is attached, so text over the
            // limit is shown untruncated until the first edit.
            int wordCount = StrToNumOfHalfSize(entryText.Text);
            etCountText.Text = wordCount.ToString() + "/" + maxWordCount.ToString();

            entryText.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                string str = e.Text.ToString();
                wordCount = StrToNumOfHalfSize(str);
                // Assigning entryText.Text below raises TextChanged again; that nested pass finds
                // a count within the limit and only updates the counter.
                if (wordCount > maxWordCount)
                {
                    // Keeps the safe prefix, adds characters until the limit is reached, then
                    // drops the last one if it overshot. For example, with limit 10, 'abcdeあいう'
                    // counts 11; the prefix 'abcde' is 5, adding あ, い and う gives 7, 9 and 11, so
                    // う is removed, leaving 9.
                    string rs = str.Substring(0, MAX_WORD_HALF_COUNT);
                    int i = MAX_WORD_HALF_COUNT;
                    while (StrToNumOfHalfSize(rs) < maxWordCount)
                    {
                        rs += str.Substring(i, 1);
                        i++;
                    }
                    if (StrToNumOfHalfSize(rs) > maxWordCount)
                    {
                        rs = rs.Substring(0, rs.Length - 1);
                    }
                    entryText.Text = rs;
                    // Replacing the text would otherwise reset the cursor, so it is placed after
                    // the kept text and typing continues from there.
                    entryText.SetSelection(rs.Length);  // カーソルを移動する（カーソルは選択した位置に移動する）
                    wordCount = StrToNumOfHalfSize(entryText.Text);
                }
                etCountText.Text = wordCount.ToString() + "/" + maxWordCount.ToString();
            };

            // ダイアログ取得
            AlertDialog dialog = new AlertDialog.Builder(activ)
                .SetCancelable(false)
                .SetView(view)
                .Create();


            // ダイアログのボタン取得
            Button cancelButton = view.FindViewById<Button>(Resource.Id.btnCancel);
            Button okButton = view.FindViewById<Button>(Resource.Id.btnOk);


            cancelButton.Click += (object sender, EventArgs e) =>
            {
                // Cancel publishes IsConfirm false and leaves message.Text as it was, without
                // copying the edited text.
                message.IsConfirm = false;
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(message);
                CloseKeyboard(entryText.Context, entryText);
                dialog.Dismiss();
            };

            okButton.Click += (object sender, EventArgs e) =>
            {
                // OK copies the current, already truncated text. The keyboard is hidden before
                // Dismiss, while the EditText still has its window token.
                message.Text = entryText.Text;
                message.IsConfirm = true;
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(message);
                CloseKeyboard(entryText.Context, entryText);
                dialog.Dismiss();
            };
            
            // 表示時にkeyboard表示、フォーカスを入れる
            dialog.ShowEvent += (sender, e) =>
            {
                // Runs once the dialog window exists, so the focus request and the soft keyboard
                // apply to a shown view.
                var shownDialog = (AlertDialog)sender;
                EditText et = (EditText)shownDialog.FindViewById(Resource.Id.etInput);
                et.RequestFocus();
                et.SetSelection(et.Text.Length);  // カーソルを移動する（カーソルは選択した位置に移動する）
                ShowKeyBoard(entryText.Context, et);

                // テキストに文字列設定されている場合全選択状態になるようにする
                Handler handler = new Handler(Android.App.Application.Context.MainLooper);

                // SelectAll is posted 100 ms later on the main looper so that it follows the focus
                // and cursor moves above; with empty text it selects nothing.
                handler.PostDelayed(() => { et.SelectAll(); }, 100);
            };
            
            // 非表示時にダイアログ表示中FLGを落とす
            dialog.DismissEvent += ((sendear, e) =>
            {
                LogModel.WriteLog("テキスト編集ダイアログ非表示");
                // Clearing the flag here covers every way the dialog closes, which lets the next
                // text-edit or button dialog open.
                DialogModel.IsShowingDialog = false;
            });

            DialogModel.IsShowingDialog = true;
            dialog.Show();
        }

        /// <summary>
        /// 全角を2バイトとして文字列のバイト数を返す
        /// </summary>
        /// <param name="str">対象の文字列</param>
        /// <returns>全角を2バイトとして換算した時のバイト数</returns>
        int StrToNumOfHalfSize(string str)
        {
            //全角を2、半角を1とした文字数に変換
            int allLength = str.Length;

            int resultNum = 0;

            for (int i = 0; i < allLength; i++)
            {
                //１文字を取得する
                string tempStr = str.Substring(i, 1);
                //半角の場合は１、全角の場合は２を返す
                int num = Encoding.GetEncoding("Shift_JIS").GetByteCount(tempStr);
                // Each character is encoded on its own in Shift_JIS: one byte counts 1 and any
                // other byte count counts 2, so 'aあ' gives 1 + 2 = 3. The counter and the limit
                // check both use this measure.
                if (num == 1)
                {
                    resultNum += 1;
                }
                else
                {
                    resultNum += 2;
                }
            }

            return resultNum;
        }

        ///<summary>
        ///　EditTextを渡してソフトキーボードを表示する
        ///</summary>
        private void ShowKeyBoard(Android.Content.Context context, EditText editText)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)context.GetSystemService(Android.Content.Context.InputMethodService);
            // Implicit asks for the keyboard without forcing it, so the system may decline to show
            // it.
            inputMethodManager.ShowSoftInput(editText, ShowFlags.Implicit);
        }

        private void CloseKeyboard(Android.Content.Context context, View view)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)context.GetSystemService(Android.Content.Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
        }

        public void ShowFragmentDialog(ReadyPrintParam param)
        {

        }


        public void ShowConfirmAdministratorDialog()
        {
            // ネイティブのダイアログを表示する前にカレントアクティビティを設定
            var topActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            // Unlike the text-edit and button dialogs, this dialog does not check the shared flag
            // before opening, but it still sets and clears the flag.
            var activ = topActivity.Activity;


            // ダイアログレイアウト取得
            var inflate = activ.LayoutInflater;
            Android.Views.View view = inflate.Inflate(Resource.Layout.dialog_confirm_administrator, null);


            // ダイアログ取得
            AlertDialog dialog = new AlertDialog.Builder(activ)
                .SetCancelable(false)
                .SetView(view)
                .Create();


            // ダイアログのボタン取得
            Button buttonClose = view.FindViewById<Button>(Resource.Id.btnClose);


            // キャンセルボタンのイベント処理
            buttonClose.Click += (object sender, EventArgs e) =>
            {
                // This is the only way to close the dialog; DismissEvent then clears the shared
                // flag.
                dialog.Dismiss();
            };


            // ダイアログ非表示時に実行
            dialog.DismissEvent += (sender, e) =>
            {
                DialogModel.IsShowingDialog = false;
            };


            // イメージ入れる
            Drawable drawble = activ.GetDrawable(Resource.Drawable.lock_black_48dp);
            // ImageSpan sizes itself from the drawable's bounds, so the bounds are set to the
            // drawable's intrinsic size.
            drawble.SetBounds(0, 0, drawble.IntrinsicWidth, drawble.IntrinsicHeight);

            // Imageを設定するために対象文字列のPossitionを取得
            ImageSpan imageSpan = new ImageSpan(drawble, SpanAlign.Bottom);
            string baseText = Resources.TaStr0323;
            // The span covers the five characters of Placeholder in the resource text, and the
            // lock icon is drawn in their place.
            int start = baseText.IndexOf(Placeholder);
            int end = start + Placeholder.Length;

            // ImageをSpanにセットして文字列にセット
            SpannableString spanString = new SpannableString(baseText);
            spanString.SetSpan(imageSpan, start, end, SpanTypes.InclusiveExclusive);

            TextView descTextView = (TextView)view.FindViewById(Resource.Id.dgd);
            // TextFormatted is assigned so that the span is kept with the text.
            descTextView.TextFormatted = spanString;

            DialogModel.IsShowingDialog = true;
            dialog.Show();
        }


        public void ShowButtonDialog(string title,string messag, string leftButtonText,string rightButtonText,DialogModel.DialogType dialogType)
        {
            void setButton(Button button, string buttonText, EventHandler eventHandler)
            {
                // An empty or null label hides the button with Gone, which also frees its layout
                // space, and attaches no handler.
                if (string.IsNullOrEmpty(buttonText))
                {
                    button.Visibility = Android.Views.ViewStates.Gone;
                }
                else
                {
                    button.Text = buttonText;
                    button.Click += eventHandler;
                }
            }

            // Dropped while another tracked dialog is open, and also while the application's
            // lifecycle callback reports the app as in the background.
            if (DialogModel.IsShowingDialog)
            {
                return;
            }

            MainApplication mainApplication = (MainApplication)MvxAndroidApplication.Instance;
            LifecycleCallback lifecycleCallback = mainApplication.LifecycleCallback;
            if (lifecycleCallback.IsAppBackground())
            {
                return;
            }

            // ネイティブのダイアログを表示する前にカレントアクティビティを設定
            var topActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var activ = topActivity.Activity;

            // ダイアログレイアウト取得
            var inflate = activ.LayoutInflater;
            Android.Views.View view = inflate.Inflate(Resource.Layout.dialog_button, null);

            //topTitle設定
            var titleTextView = view.FindViewById<TextView>(Resource.Id.tvErrorTitle);
            titleTextView.Text = title;

            var messageTextView = view.FindViewById<TextView>(Resource.Id.tvErrorMessage);
            messageTextView.Text = messag;

            // ダイアログ取得
            AlertDialog dialog = new AlertDialog.Builder(activ)
                .SetCancelable(false)
                .SetView(view)
                .Create();

            // The handlers are built from this dialog instance so that each one can dismiss it.
            EventHandler[] eventHandlers = GetEventHandlerForButtonDialog(dialog, dialogType);

            // ダイアログのボタン取得
            Button buttonClose = view.FindViewById<Button>(Resource.Id.btnCancel);

            // The left label and handler go to btnCancel; the right ones go to btnOk.
            setButton(buttonClose, leftButtonText, eventHandlers[IDX_LEFT_BUTTON]);

            // OKボタン
            Button buttonOk = view.FindViewById<Button>(Resource.Id.btnOk);

            setButton(buttonOk, rightButtonText, eventHandlers[IDX_RIGHT_BUTTON]);

            dialog.DismissEvent += ((sendear, e) =>
            {
                DialogModel.IsShowingDialog = false;
            });

            DialogModel.IsShowingDialog = true;
            dialog.Show();

        }

        private EventHandler[] GetEventHandlerForButtonDialog(AlertDialog dialog, DialogModel.DialogType dialogType)
        {
            void DismissDialog()
            {
                dialog.Dismiss();
            }

            // Entries the switch does not set stay null, and a DialogType that is not listed
            // leaves both entries null.
            EventHandler[] eventHandlers = new EventHandler[2];
            switch (dialogType)
            {
                case DialogModel.DialogType.ConnectError:
                    LogModel.WriteLog("接続エラー画面");
                    // For a connection error only the right button has an action: it closes the
                    // dialog and publishes the close message.
                    eventHandlers[IDX_RIGHT_BUTTON] = (sender, eventArgs) =>
                    {
                        DismissDialog();
                        LogModel.WriteLog("buttonClose.Click()");
                        ConnectErrorDialogCloseMessage.Publish(this);
                    };
                    break;
                case DialogModel.DialogType.ErrorNotConnected:
                    LogModel.WriteLog("挿入確認画面");
                    // Here the right button only closes the dialog and publishes nothing.
                    eventHandlers[IDX_RIGHT_BUTTON] = (sender, eventArgs) => { DismissDialog(); };
                    break;
                case DialogModel.DialogType.AppStoreAppUpdate:
                    LogModel.WriteLog("設定復元確認画面");
                    // Each handler dismisses the dialog before publishing. The left button
                    // publishes false and the right button true, so subscribers learn which button
                    // closed the update dialog.
                    eventHandlers[IDX_LEFT_BUTTON] = (sender, eventArgs) =>
                    {
                        DismissDialog();
                        ButtonDialogMessage.Publish(this, false);
                    };
                    eventHandlers[IDX_RIGHT_BUTTON] = (sender, eventArgs) =>
                    {
                        DismissDialog();
                        ButtonDialogMessage.Publish(this, true);
                    };
                    break;
            }
            return eventHandlers;

        }

    }
}
