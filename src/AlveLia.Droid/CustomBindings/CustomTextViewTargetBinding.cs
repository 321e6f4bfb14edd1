/*
 * Styles a TextView for a ProgramCell.CellState. Each state picks a background drawable, and some
 * states also set a text color or opacity. GetColorByResId resolves color resources through the
 * application context.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Widget;
using AlveLia.Core.Models;



namespace AlveLia.Droid.CustomBindings
{
    /// <summary>
    /// カスタムテキストビューターゲットバインディング
    /// </summary>
    public class CustomTextViewTargetBinding : MvvmCross.Platforms.Android.Binding.Target.MvxAndroidTargetBinding<TextView, ProgramCell.CellState>
    {
        public const string BindingPropertyName = "CustomTextView";
        /// <summary>
        /// テキストビュー
        /// </summary>
        private readonly TextView _textView;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">カスタムテキストビュー</param>
        public CustomTextViewTargetBinding(TextView target)
            : base(target)
        {
            // テキストビューのインスタンスを保持
            this._textView = target;
        }


        /// <summary>
        /// 値設定処理
        /// </summary>
        /// <param name="target">カスタムテキストビュー</param>
        /// <param name="value">CellState</param>
        protected override void SetValueImpl(TextView target, ProgramCell.CellState state)
        {
            int imgId = 0;
            // Alpha is reset to fully opaque on every call, so a 0.3 left by an earlier Disabled
            // state does not carry over.
            _textView.Alpha = 1f;

            switch (state)
            {
                case ProgramCell.CellState.NotSelected:
                    imgId = Resource.Drawable.btn_base_l;
                    _textView.SetTextColor(this.GetColorByResId(Resource.Color.PrientProgramIcon));
                    break;
                case ProgramCell.CellState.NotSelectedBevel:
                    imgId = Resource.Drawable.btn_base_30_l;
                    // Bevel uses plain black text and Light uses plain white, while the other
                    // selectable states use the PrientProgramIcon color resource.
                    _textView.SetTextColor(Android.Graphics.Color.Black);
                    break;
                case ProgramCell.CellState.NotSelectedEnvelope:
                    imgId = Resource.Drawable.btn_base_l_envelope;
                    _textView.SetTextColor(this.GetColorByResId(Resource.Color.PrientProgramIcon));
                    break;
                case ProgramCell.CellState.Dark:
                    imgId = Resource.Drawable.btn_base_30_l_gray;
                    _textView.SetTextColor(this.GetColorByResId(Resource.Color.PrientProgramIcon));
                    break;
                case ProgramCell.CellState.Light:
                    imgId = Resource.Drawable.btn_base_30_l_blue;
                    _textView.SetTextColor(Android.Graphics.Color.White);
                    break;
                // Disabled, Left, Right and the default set no text color, so the text keeps
                // whatever color the previous state gave it.
                case ProgramCell.CellState.Disabled:
                    imgId = Resource.Drawable.btn_base_30_30;
                    _textView.Alpha = 0.3f;
                    break;
                case ProgramCell.CellState.Left:
                    imgId = Resource.Drawable.btn_LeftEnd;
                    break;
                case ProgramCell.CellState.Right:
                    imgId = Resource.Drawable.btn_RightEnd;
                    break;
                // Unlisted states fall back to the NotSelected background but, unlike NotSelected,
                // leave the text color untouched.
                default:
                    imgId = Resource.Drawable.btn_base_l;
                    break;
            }

            // The background is applied once after the switch; every path sets imgId, so its
            // initial 0 is never used.
            this._textView.SetBackgroundResource(imgId);
        }

        /// <summary>
        /// 色取得処理
        /// </summary>
        /// <param name="resId">リソースID</param>
        /// <returns>色情報</returns>
        private Android.Graphics.Color GetColorByResId(int resId)
        {
            // GetColor returns a packed ARGB int, which is wrapped into an Android.Graphics.Color
            // for SetTextColor.
            return new Android.Graphics.Color(Application.Context.GetColor(resId));
        }
    }
}
