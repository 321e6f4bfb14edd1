/*
 * Posts and cancels app notifications on one fixed channel. The channel is created on first use on
 * API 26 and later. Each notification has a circular launcher-icon large image, and tapping it
 * reopens the app. Notifications are told apart only by tag, because the id is always 0.
 */
using AlveLia.Core.Services;
using System;

namespace AlveLia.Droid.Services
{
    internal class NotificationService : INotificationService
    {
        const string CHANNEL_ID = "galsavo_user_app";
        /// <summary>
        /// Because the id never changes, posting with a tag that is already shown replaces that
        /// notification, and CancelNotify removes it by the same tag.
        /// </summary>
        const int NOTIFICATION_ID = 0;

        public void Notify(string notificationTag, string title, string msg)
        {
            try
            {
                var notificationManager = (Android.App.NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Service.NotificationService);
                // Notification channels exist from API 26 on, and notifications posted there need
                // one. The channel is created only when it is missing, so its settings stay fixed
                // after the first creation.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
                {
                    var channel = notificationManager.GetNotificationChannel(CHANNEL_ID);
                    if (null == notificationManager.GetNotificationChannel(CHANNEL_ID))
                    {
                        channel = new Android.App.NotificationChannel(CHANNEL_ID, "通知情報", Android.App.NotificationImportance.Default);
                        channel.EnableVibration(false);
                        notificationManager.CreateNotificationChannel(channel);
                    }
                }

                var icon = GetBitmapFromDrawable(Resource.Mipmap.ic_launcher, true);
                var b = new AndroidX.Core.App.NotificationCompat.Builder(Android.App.Application.Context, CHANNEL_ID)
                    .SetContentTitle(title)
                    .SetContentText(msg)
                    .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
                    .SetLargeIcon(icon)
                    .SetStyle(new AndroidX.Core.App.NotificationCompat.BigTextStyle().BigText(msg));

                var intent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(Android.App.Application.Context.PackageName)
                    .AddFlags(Android.Content.ActivityFlags.SingleTop);
                // Request code 0 and UpdateCurrent make every notification share one PendingIntent
                // that is refreshed on each post. OneShot lets it fire only once.
                var pending = Android.App.PendingIntent.GetActivity(Android.App.Application.Context, 0, intent, Android.App.PendingIntentFlags.UpdateCurrent | Android.App.PendingIntentFlags.OneShot);
                b.SetContentIntent(pending);
                // AutoCancel removes the notification when the user taps it.
                b.SetAutoCancel(true);

                var notification = b.Build();
                notificationManager.Notify(notificationTag, NOTIFICATION_ID, notification);
            }
            catch(Exception e)
            {
                // Any failure, including a drawable that cannot be turned into a bitmap, is only
                // logged, and nothing is posted.
                Core.Models.LogModel.WriteLog("Exception:" + e.Message);
            }
        }

        public void NotifyFromBackground(string notificationTag, string title, string msg)
        {
            MainApplication mainApplication = MvvmCross.Platforms.Android.Views.MvxAndroidApplication.Instance as MainApplication;
            var lifecycleCallback = mainApplication.LifecycleCallback;
            // Calls made while the app is in the foreground are dropped without notice.
            if(lifecycleCallback.IsAppBackground())
            {
                Notify(notificationTag, title, msg);
            }
        }

        public void CancelNotify(string notificationTag)
        {
            var notificationManager = (Android.App.NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Service.NotificationService);
            notificationManager.Cancel(notificationTag, NOTIFICATION_ID);
        }

        /// <summary>
        /// Renders a drawable at its intrinsic size into an ARGB_8888 bitmap. With isCircleClip
        /// set, drawing is limited to a centered circle with a radius of half the width, so the
        /// corners stay transparent.
        /// </summary>
        private Android.Graphics.Bitmap GetBitmapFromDrawable(int resId, bool isCircleClip)
        {
            var drawable = Android.App.Application.Context.GetDrawable(resId);
            //これで幅と高さを一旦把握して、元の画像サイズサイズのBitmapを生成する
            var bitmap = Android.Graphics.Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, Android.Graphics.Bitmap.Config.Argb8888);
            var canvas = new Android.Graphics.Canvas(bitmap);
            if(isCircleClip)
            {
                var path = new Android.Graphics.Path();
                path.AddCircle(canvas.Width / 2f, canvas.Height / 2f, canvas.Width / 2f, Android.Graphics.Path.Direction.Cw);
                // The clip has to be set before Draw, because it only affects drawing done
                // afterwards.
                canvas.ClipPath(path);
            }
            //Drawableをリサイズされないように確実に幅高さを指定して、Canvasに描く
            drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            drawable.Draw(canvas);

            return bitmap;
        }
    }
}
