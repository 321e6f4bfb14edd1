/*
 * Binds a ButtonColor value to a LinearLayout's background. The constructor keeps the layout, and
 * each bound value selects one drawable resource for it.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using AlveLia.Core.Models;


namespace AlveLia.Droid.CustomBindings
{
    /// <summary>
    /// カスタムレイアウト背景ターゲットバインディング
    /// </summary>
    internal class CustomLayoutBackgoundTargetBinding : MvvmCross.Platforms.Android.Binding.Target.MvxAndroidTargetBinding<LinearLayout, ButtonColor>
    {
        public const string BindingPropertyName = "CustomBackground";
        /// <summary>
        /// レイアウト
        /// </summary>
        private readonly LinearLayout _layout;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">LinearLayout</param>
        public CustomLayoutBackgoundTargetBinding(LinearLayout target)
            : base(target)
        {
            // レイアウトのインスタンスを保持
            this._layout = target;
        }


        /// <summary>
        /// 値設定処理
        /// </summary>
        /// <param name="target">LinearLayout</param>
        /// <param name="value">背景ボタンカラー</param>
        protected override void SetValueImpl(LinearLayout target, ButtonColor value)
        {
            // The switch writes through the layout stored by the constructor rather than the
            // target argument. Any ButtonColor value not listed here leaves the current background
            // as it was.
            switch (value)
            {
                case ButtonColor.Grey:
                    // Each color maps to a numbered base drawable: Grey 1, Pink 2, Blue 3, Navy 4,
                    // LightBlue 5, Yellow 6, Orange 7, Green 8.
                    this._layout.SetBackgroundResource(Resource.Drawable.buttonBase_1);
                    break;
                case ButtonColor.Pink:
                    this._layout.SetBackgroundResource(Resource.Drawable.buttonBase_2);
                    break;
                case ButtonColor.Pink_Pressed:
                    // Pressed looks are separate values: binding Pink_Pressed or Orange_Pressed
                    // swaps in the pressed drawable, and binding Pink or Orange again restores the
                    // normal one.
                    this._layout.SetBackgroundResource(Resource.Drawable.buttonBase_2_pressed);
                    break;
                case ButtonColor.Blue:
                    this._layout.SetBackgroundResource(Resource.Drawable.buttonBase_3);
                    break;
                case ButtonColor.Navy:
                    this._layout.SetBackgroundResource(Resource.Drawable.buttonBase_4);
                    break;
                case ButtonColor.LightBlue:
                    this._layout.SetBackgroundResource(Resource.Drawable.buttonBase_5);
                    break;
                case ButtonColor.Yellow:
                    this._layout.SetBackgroundResource(Resource.Drawable.buttonBase_6);
                    break;
                case ButtonColor.Orange:
                    this._layout.SetBackgroundResource(Resource.Drawable.buttonBase_7);
                    break;
                case ButtonColor.Orange_Pressed:
                    this._layout.SetBackgroundResource(Resource.Drawable.buttonBase_7_pressed);
                    break;
                case ButtonColor.Green:
                    this._layout.SetBackgroundResource(Resource.Drawable.buttonBase_8);
                    break;
            }
        }
    }
}
