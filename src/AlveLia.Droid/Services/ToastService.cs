/*
 * Shows short UI feedback: toasts, timed tooltip popups and snackbars. The snackbars can have an
 * action button that publishes a messenger message. Snackbars need an anchor view passed in
 * through SetView beforehand; without one they are skipped. Reset clears that anchor and the
 * current toast and snackbar.
 */
using Android.Widget;
using AlveLia.Core.Services;
using Android.Views;

namespace AlveLia.Droid.Services
{
    internal class ToastService : IToastService
    {
        /// <summary>
        /// Holds the most recent toast so that the next ShowToast or Reset can cancel it.
        /// </summary>
        private Android.Widget.Toast _toast;
        private Google.Android.Material.Snackbar.Snackbar _snackBar;
        private Android.Views.View _view;
        private Android.Views.View _toastView;
        private TextView _toastTextView;

        /// <summary>
        /// Drops the anchor view, so snackbars are skipped until SetView is called again.
        /// </summary>
        public void Reset()
        {
            _toast?.Cancel();
            _toast?.Dispose();
            _toast = null;

            _snackBar?.Dispose();
            _snackBar = null;

            _view?.Dispose();
            _view = null;
        }
        
        public void SetToastView(object view, object textView)
        {
            _toastView = view as Android.Views.View;
            _toastTextView = textView as TextView;
        }

        public void SetView(object view)
        {
            _view = view as Android.Views.View;
        }

        public void ShowTooltip(string text, int x, int y)
        {
            var mvxAndroidCurrentTopActivity = MvvmCross.Mvx.IoCProvider?.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>();

            var rect = new Android.Graphics.Rect();
            mvxAndroidCurrentTopActivity.Activity.Window.DecorView.GetWindowVisibleDisplayFrame(rect);
            // Adds the top of the visible frame, such as the status bar height. For example, a
            // frame top of 48 and y = 100 place the popup at 148.
            y += rect.Top;

            var toastLayout = mvxAndroidCurrentTopActivity.Activity.LayoutInflater.Inflate(Resource.Layout._InflaterToastView, null);
            PopupWindow popupWindow = new PopupWindow(Android.App.Application.Context)
            {
                ContentView = toastLayout,
                AnimationStyle = Resource.Style.ToastPopupAnimation
            };
            TextView textview = (TextView)toastLayout.FindViewById(Resource.Id.text);
            textview.Text = text;
            // A transparent window background leaves only the inflated layout visible.
            popupWindow.Background.Alpha = 0;
            popupWindow.ShowAtLocation(mvxAndroidCurrentTopActivity.Activity.FindViewById(Resource.Id.layout_container), GravityFlags.Left | GravityFlags.Top, x, y);
            
            var handler = new Android.OS.Handler(Android.App.Application.Context.MainLooper);
            // Each call makes its own popup and dismisses it after 1000 ms, so tooltips shown
            // quickly one after another can overlap.
            handler.PostDelayed(()=> {
                popupWindow.Dismiss();
            }, 1000);
        }

        public void ShowToast(string info)
        {
            // The previous toast is cancelled right away, while the new one is created later on
            // the main looper, so rapid calls leave only the latest toast on screen.
            if (_toast != null) {
                _toast.Cancel();
            }

            var handler = new Android.OS.Handler(Android.App.Application.Context.MainLooper);
            handler.Post(() => {
                _toast = Android.Widget.Toast.MakeText(Android.App.Application.Context, info, ToastLength.Short);
                _toast.Show();
            });
        }

        public void ShowSnackbar(string info)
        {
            // Without an anchor from SetView, nothing is shown and no error is raised.
            if (_view == null) {
                return;
            }
            _snackBar = Google.Android.Material.Snackbar.Snackbar.Make(_view, info, Google.Android.Material.Snackbar.Snackbar.LengthLong);
            var textView = (TextView)_snackBar.View.FindViewById(Google.Android.Material.Resource.Id.snackbar_text);
            if (textView != null) {
                // The message text is set to 13 dip; the action button in ShowSnackbarAction is
                // set to the same size.
                textView.SetTextSize(Android.Util.ComplexUnitType.Dip, 13);
            }
            _snackBar.Show();
        }

        public void ShowSnackbarAction(string info, string button, MvvmCross.Plugin.Messenger.MvxMessage message)
        {
            if (_view == null) {
                return;
            }
            _snackBar = Google.Android.Material.Snackbar.Snackbar.Make(_view, info, Google.Android.Material.Snackbar.Snackbar.LengthLong);
            _snackBar.SetActionTextColor((int)new Android.Graphics.Color(251, 192, 45));
            // Tapping the action publishes the caller's message, so subscribers to that message
            // type react. The snackbar itself sends nothing else.
            _snackBar.SetAction(button, (v) => {
                var messenger = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>();
                messenger?.Publish(message);
            });

            var textView = (TextView)_snackBar.View.FindViewById(Google.Android.Material.Resource.Id.snackbar_text);
            if (textView != null) {
                textView.SetTextSize(Android.Util.ComplexUnitType.Dip, 13);
            }

            var actionButton = (Button)_snackBar.View.FindViewById(Google.Android.Material.Resource.Id.snackbar_action);
            // Turning off all-caps keeps the button label in the caller's own casing.
            actionButton.SetAllCaps(false);
            actionButton.SetTextSize(Android.Util.ComplexUnitType.Dip, 13);
            _snackBar.Show();
        }
    }
}
