/*
 * Gives a linked build plain code references to Android widget members, binding interfaces,
 * MvvmCross types and Console members, so that the linker keeps them. Each method subscribes to an
 * event, reads and writes a property, or calls a constructor or Dispose. The handlers' results are
 * thrown away. Arguments are often null and values are assigned back to themselves, because only
 * the reference to each member matters.
 */
using Android.App;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

namespace AlveLia.Droid.Linker
{
	// Linker says:
	// Add the following attribute to your class, or else you risk the Linker stripping
	// away bits of the MvvmCross framework that your app will be using at runtime
	[Preserve(AllMembers = true)]
	public class LinkerPleaseInclude
	{
		public void Include(Button button)
		{
			// Keeps the Click event and both the Text getter and setter that text and click
			// bindings use on a Button.
			button.Click += (s, e) => button.Text = button.Text ?? "";
		}

		public void Include(View view)
		{
			view.Click += (s, e) => view.ContentDescription = view.ContentDescription ?? "";
		}

		public void Include(TextView text)
		{
			text.AfterTextChanged += (sender, args) => text.Text = text.Text ?? "";
			// Touching Hint outside the handler keeps its accessors too. Within the handler, only
			// the Text accessors and AfterTextChanged are referenced.
			text.Hint = text.Hint ?? "";
		}

		public void Include(CompoundButton cb)
		{
			cb.CheckedChange += (sender, args) => cb.Checked = !cb.Checked;
		}

		public void Include(SeekBar sb)
		{
			sb.ProgressChanged += (sender, args) => sb.Progress = sb.Progress + 1;
		}

		public void Include(RadioGroup radioGroup)
		{
			// Check and CheckedId are both referenced, so the method and the event-args property
			// survive alongside the event.
			radioGroup.CheckedChange += (sender, args) => radioGroup.Check(args.CheckedId);
		}

		public void Include(RatingBar ratingBar)
		{
			ratingBar.RatingBarChange += (sender, args) => ratingBar.Rating = 0 + ratingBar.Rating;
		}

		public void Include(Activity act)
		{
			act.Title = act.Title ?? "";
		}

		public void Include(ICommand command)
		{
			command.CanExecuteChanged += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
		}

		public void Include(INotifyCollectionChanged changed)
		{
			// Formatting every NotifyCollectionChangedEventArgs property references all five
			// getters. The string itself is discarded.
			changed.CollectionChanged += (s, e) => string.Format("{0}{1}{2}{3}{4}", e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex);
		}

		public void Include(INotifyPropertyChanged changed)
		{
			changed.PropertyChanged += (sender, e) => { _ = e.PropertyName; };
		}

		public void Include(MvxPropertyInjector injector)
		{
#pragma warning disable CS0618 // 型またはメンバーが旧型式です
			// Only the parameterless constructor needs a reference. The injector passed in is
			// never touched.
			var ignore = new MvxPropertyInjector();
#pragma warning restore CS0618 // 型またはメンバーが旧型式です
		}

		public void Include(MvvmCross.Binding.BindingContext.MvxTaskBasedBindingContext context)
		{
			// Disposing both the argument and a freshly built instance keeps the constructor and
			// Dispose.
			context.Dispose();
			var ignore = new MvvmCross.Binding.BindingContext.MvxTaskBasedBindingContext();
			ignore.Dispose();
		}

		public void Include(MvxViewModelViewTypeFinder viewModelViewTypeFinder)
		{
			var ignore = new MvxViewModelViewTypeFinder(null, null);
		}

		public void Include(MvvmCross.Navigation.MvxNavigationService service, IMvxViewModelLoader loader)
		{
			// Null arguments are enough here, because only the constructors of the navigation
			// service and of MvxAppStart for MvxNullViewModel need to be referenced.
			var service2 = new MvvmCross.Navigation.MvxNavigationService(null, loader);
			var startupNavigation = new MvvmCross.ViewModels.MvxAppStart<MvxNullViewModel>(null, null);
		}

		public void Include(ConsoleColor color)
		{
			Console.Write("");
			Console.WriteLine("");
			var _ = Console.ForegroundColor;

			// Each assignment references a separate enum member along with the ForegroundColor
			// setter. The getter is kept through the discarded read above.
			Console.ForegroundColor = ConsoleColor.Red;
			Console.ForegroundColor = ConsoleColor.Yellow;
			Console.ForegroundColor = ConsoleColor.Magenta;
			Console.ForegroundColor = ConsoleColor.White;
			Console.ForegroundColor = ConsoleColor.Gray;
			Console.ForegroundColor = ConsoleColor.DarkGray;
		}

		public void Include(ImageView imageView)
		{
			imageView.Alpha = (float)imageView.Alpha;
		}
	}
}
