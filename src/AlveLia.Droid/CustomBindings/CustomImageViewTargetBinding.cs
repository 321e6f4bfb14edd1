/*
 * Shows a drawable resource named by a bound string in an ImageView. SVG resources are rendered
 * through the AndroidSvg library at screen density, and other names go straight to
 * SetImageResource. Lookup or render failures are logged rather than thrown.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Caverock.AndroidSvg;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using AlveLia.Core.Models;



namespace AlveLia.Droid.CustomBindings
{
    /// <summary>
    /// カスタムImageViewターゲットバインディング
    /// </summary>
    public class CustomImageViewTargetBinding : MvvmCross.Platforms.Android.Binding.Target.MvxAndroidTargetBinding<ImageView, string>
    {
        public const string BindingPropertyName = "CustomImagePath";


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="target">ImageView</param>
        public CustomImageViewTargetBinding(ImageView target)
            : base(target)
        {
        }


        /// <summary>
        /// 値設定処理
        /// </summary>
        /// <param name="target">ImageView</param>
        /// <param name="value">対象データ</param>
        protected override void SetValueImpl(ImageView imageView, string value)
        {
            //プロジェクト内のリソースをViewに反映
            var context = AndroidGlobals.ApplicationContext;
            var resource = context.Resources;

            //前描画のクリア
            if (imageView.Drawable != null)
                imageView.SetImageDrawable(null);

            //背景を透明にするための描画情報を設定
            imageView.SetLayerType(LayerType.Software, null);

            string path = value;

            // A null or empty path returns after the old image has been cleared, leaving the view
            // empty.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // The resource name is the path with every ".svg" removed and then lower-cased, so
            // "Icon_Print.svg" becomes "icon_print". Both the removal and the SVG test are
            // case-sensitive, so only a lower-case ".svg" counts as SVG.
            try
            {

                // 拡張子を除くと同名のフォルダが探される
                string fileName = path.Replace(".svg", "").ToLower();

                // ファイル名、拡張子、フォルダからファイルの存在を確認
                int resId = resource.GetIdentifier(fileName, "drawable", context.PackageName);


                // SVG画像の場合
                if (path.Contains(".svg"))
                {
                    // SVG画像を取得
                    var svg = Caverock.AndroidSvg.SVG.GetFromResource(context, resId);

                    // 画像のサイズを取得する
                    svg.DocumentWidth = svg.DocumentViewBox.Width() * resource.DisplayMetrics.Density;
                    // Document size is the viewBox scaled by display density, so a 24-unit viewBox
                    // at density 2.0 renders 48 pixels wide.
                    svg.DocumentHeight = svg.DocumentViewBox.Height() * resource.DisplayMetrics.Density;
                    Picture picture = svg.RenderToPicture();
                    PictureDrawable drawable = new PictureDrawable(picture);
                    imageView.SetImageDrawable(drawable);
                }
                else
                {
                    // Non-SVG names go straight to SetImageResource with the looked-up id;
                    // GetIdentifier returns 0 when no drawable has that name.
                    imageView.SetImageResource(resId);
                }
            }
            catch (System.Exception e)
            {
                // idから名前を検索し、原因となったアイコンの情報を記録
                var name = imageView.Id == View.NoId ? "" : resource.GetResourceEntryName(imageView.Id);
                // The log line identifies the view by its resource entry name, or leaves the name
                // blank when the view has no id, and adds the path and the exception.
                LogModel.WriteLog($"描画失敗：[{name}, {path}]\n" + e);
            }
        }
    }
}
