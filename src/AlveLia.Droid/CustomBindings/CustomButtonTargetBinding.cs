/*
 * Turns a click on an Android Button into a call to a bound MvvmCross command that takes a
 * System.Drawing.Point. The constructor hooks Click once, and SetValueImpl stores or replaces the
 * command that each click will run.
 */
using Android.Graphics;
using Android.Widget;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using System.Drawing;
using Point = System.Drawing.Point;

namespace AlveLia.Droid.CustomBindings
{
    public class CustomButtonTargetBinding :
        MvxAndroidTargetBinding<Button, IMvxCommand<Point>>
    {
        public const string BindingPropertyName = "CustomButton";
        private readonly Button _button;
        private IMvxCommand<Point> _command;

        public CustomButtonTargetBinding(Button target) : base(target)
        {
            _button = target;
            _button.Click += ClickButton;
        }

        private int locationAdjustment = 7;
        private void ClickButton(object sender, EventArgs e)
        {
            if (_command == null) return;

            var button = (Button)sender;
            var location = new int[2];
            button.GetLocationOnScreen(location);
            var rect = new Rect();
            button.GetLocalVisibleRect(rect);

            // The point sits a quarter of the visible width left of the button's screen X, and one
            // visible height plus locationAdjustment above its screen Y: at (100, 500) with an
            // 80×40 visible rect, X = 100 - 20 = 80 and Y = 500 - 40 - 7 = 453.
            var point = new Point(location[0] - (rect.Width() / 4), location[1] - rect.Height() - locationAdjustment);
            _command.Execute(point);
        }

        protected override void SetValueImpl(Button target, IMvxCommand<Point> value)
        {
            _command = value;
        }
    }
}
