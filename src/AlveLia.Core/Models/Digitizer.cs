/*
 * Models for the digitize screen: a touch point with its mode and flags, the saved zoom state of
 * the photo view, and two bindable button models. The button models raise property changes so the
 * view's bindings update.
 */
using MvvmCross.UI;
using MvvmCross.ViewModels;

namespace AlveLia.Core.Models
{
    /// <summary>
    /// デジタイズのタッチ位置(画像に対する0..1)
    /// </summary>
    public class TuchPoint
    {
        public float X { get; set; }
        public float Y { get; set; }
        public DigitizerMode Mode { get; set; }
        public bool IsPreFix { get; set; }
        public bool IsFix { get; set; }
    }

    /// <summary>
    /// PhotoViewの拡大状態(Matrixはビュー側の型)
    /// </summary>
    public class TuchInfo
    {
        /// <summary>
        /// Typed as object because it holds a view-side matrix.
        /// </summary>
        public object Matrix { get; set; }
        public float Scale { get; set; }
    }

    /// <summary>
    /// デジタイズのモードボタン(選択表示と無効)
    /// </summary>
    public class DigitizerButton : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// A button starts hidden, shown as not selected.
        /// </summary>
        MvxVisibility _visibility = MvxVisibility.Hidden;
        bool _isDisable;

        public MvxVisibility VisibilityIsSelect { get => _visibility; set => SetProperty(ref _visibility, value); }
        public bool IsDisable
        {
            get => _isDisable;
            set
            {
                // IsEnable is computed, so setting IsDisable must raise its change as well, or
                // bindings on IsEnable would keep the old value.
                SetProperty(ref _isDisable, value);
                RaisePropertyChanged(nameof(IsEnable));
            }
        }

        public bool IsEnable => !IsDisable;
    }

    /// <summary>
    /// 文字色と背景のあるボタン
    /// </summary>
    public class TextButton : MvxNotifyPropertyChanged
    {
        int _textColor;
        ButtonColor _background;

        /// <summary>
        /// The constructor sets the fields directly, so the initial values raise no change
        /// notification.
        /// </summary>
        public TextButton(int textColor, ButtonColor background)
        {
            _textColor = textColor;
            _background = background;
        }

        public int TextColor { get => _textColor; set => SetProperty(ref _textColor, value); }
        public ButtonColor Background { get => _background; set => SetProperty(ref _background, value); }
    }
}
