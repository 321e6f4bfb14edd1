/*
 * Binds a command that takes a screen point to an ImageButton's click. The constructor hooks Click
 * once, SetValueImpl stores the latest bound command, and each click runs that command with a
 * point derived from the button's on-screen position.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Commands;
using System;
using System.Drawing;



namespace AlveLia.Droid.CustomBindings
{
    /// <summary>
    /// カスタムボタンターゲットバインディング
    /// </summary>
    public class CustomImageButtonTargetBinding : MvvmCross.Platforms.Android.Binding.Target.MvxAndroidTargetBinding<ImageButton, IMvxCommand<Point>> 
    {
        public const string BindingPropertyName = "CustomImageButton";
        /// <summary>
        /// ボタン
        /// </summary>
        private readonly ImageButton _button;

        /// <summary>
        /// 実行コマンド
        /// </summary>
        private IMvxCommand<Point> _command;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">カスタムボタン</param>
        public CustomImageButtonTargetBinding(ImageButton target)
            : base(target)
        {
            // ボタンのインスタンスを保持
            this._button = target;

            // クリックイベント発生設定
            this._button.Click += ClickButton;
        }

        /// <summary>
        /// ボタンをクリックしたときの処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント発生情報</param>
        private void ClickButton(object sender, EventArgs e)
        {
            // Clicks before a command is bound, or after it is set to null, do nothing.
            if (this._command == null) return;

            // ImageButtonをキャストする
            var imageButton = (ImageButton)sender;

            // 画面の左上からImageButtonの位置
            int[] location = new int[2];
            imageButton.GetLocationOnScreen(location);

            Android.Graphics.Rect r = new Android.Graphics.Rect();
            // The point lies a quarter of the visible width to the left of, and one visible height
            // above, the button's top-left corner: a button at (400, 800) with an 80×60 visible
            // rect gives (380, 740).
            imageButton.GetLocalVisibleRect(r);

            // コマンドに渡す座標を求める
            var point = new System.Drawing.Point(location[0] - r.Width()/4, location[1] - r.Height());

            // コマンドを実行する
            this._command.Execute(point);
        }


        /// <summary>
        /// 値設定処理
        /// </summary>
        /// <param name="target">カスタムボタン</param>
        /// <param name="value">対象データ</param>
        protected override void SetValueImpl(ImageButton target, IMvxCommand<Point> value)
        {
            // Replacing the command needs no re-subscription, because the click handler reads this
            // field on every click.
            this._command = value;
        }
    }
}
