/*
 * Binds a command to a PhotoView's taps and keeps the view's zoom matrix in a static TuchInfo
 * shared by every instance. A save message copies the view's current supplementary matrix into
 * that shared object, and a change message applies the stored matrix back, so a zoom saved in one
 * view can be restored in a later one. Scale changes are recorded there as well. Subscriptions go
 * through static token fields, so each new binding disposes the previous binding's subscriptions
 * and only the newest binding reacts to the messages.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using ImageViews.Photo;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;



namespace AlveLia.Droid.CustomBindings
{
    /// <summary>
    /// カスタムPhotoViewターゲットバインディング
    /// </summary>
    public class CustomPhotoViewTargetBinding : MvvmCross.Platforms.Android.Binding.Target.MvxAndroidTargetBinding<PhotoView, IMvxCommand>
    {
        public const string BindingPropertyName = "CustomPhotoView";
        private readonly PhotoView _view;
        private IMvxCommand _command;
        private readonly MvxSubscriptionToken _changeToken;
        private readonly MvxSubscriptionToken _saveToken;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">カスタムPhotoView</param>
        public CustomPhotoViewTargetBinding(PhotoView target)
            : base(target)
        {
            this._view = target;

            this._view.PhotoTap += this._view_PhotoTap;
            this._view.ScaleChange += this._view_ScaleChange;

            // 原稿設定チェンジ通知受信
            subscriptionChangeToken?.Dispose();
            // Handlers are subscribed on the main thread, so they may set the view's matrices
            // directly.
            subscriptionChangeToken = _changeToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<DigitizerScaleChangeMessage>(message =>
            {
                // The matrix applied is whatever the last save message stored, cast back to an
                // Android Matrix.
                _view.DisplayMatrix = (Android.Graphics.Matrix)_viewInfo.Matrix;
                _view.ImageMatrix = _view.DisplayMatrix;
            });



            // 原稿設定保存通知受信
            subscriptionSaveToken?.Dispose();
            subscriptionSaveToken = _saveToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().SubscribeOnMainThread<DigitizerScaleSaveMessage>(message =>
            {
                // Save stores the view's SuppMatrix in the shared object for the next change
                // message to apply.
                _viewInfo.Matrix = _view.SuppMatrix;

            });
        }

        private static MvxSubscriptionToken subscriptionChangeToken;
        private static MvxSubscriptionToken subscriptionSaveToken;

        private static TuchInfo _viewInfo = new TuchInfo();
        /// <summary>
        /// 拡大率変更処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント発生情報</param>
        private void _view_ScaleChange(object sender, ScaleChangedEventArgs e)
        {
            // Only the latest scale is kept, shared across instances like the matrix.
            _viewInfo.Scale = _view.Scale;
        }



        ~CustomPhotoViewTargetBinding()
        {
            // このバインディングの購読だけを解除する(後のバインディングの購読は残す)
            _changeToken?.Dispose();
            _saveToken?.Dispose();
        }



        /// <summary>
        /// PhotoViewをタップしたときの処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント発生情報</param>
        private void _view_PhotoTap(object sender, PhotoTapEventArgs e)
        {
            // Taps before a command is bound are ignored.
            if (this._command == null) return;

            // The tap's X and Y from PhotoView are passed through unchanged as a TuchPoint.
            var tuchPoint = new TuchPoint
            {
                X = e.X,
                Y = e.Y
            };
            // コマンドを実行する
            this._command.Execute(tuchPoint);
        }


        /// <summary>
        /// 値設定処理
        /// </summary>
        /// <param name="target">カスタムPhotoView</param>
        /// <param name="value">コマンド</param>
        protected override void SetValueImpl(PhotoView target, IMvxCommand value)
        {
            this._command = value;
        }
    }
}
