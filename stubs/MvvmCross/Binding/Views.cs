// Stands in for MvvmCross's MvxFrameControl (local:MvxTemplate) and MvxListView (local:MvxItemTemplate).
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.Views;

public class MvxFrameControl : FrameLayout, IMvxBindingContextOwner
{
    public MvxFrameControl(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
        var layoutId = MvxTaskBasedBindingContext.LayoutId(context, attrs, "MvxTemplate");
        if (layoutId != 0)
            BindingContext.BindingInflate(LayoutInflater.From(context), layoutId, this, true);
    }

    public MvxTaskBasedBindingContext BindingContext { get; } = new();

    public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }
}

/// <summary>
/// Unlike MvvmCross's MvxListView, a ListView whose adapter recycles rows, this stub is a vertical
/// LinearLayout that discards and inflates a view for every item on each change of the source.
/// </summary>
public class MvxListView : LinearLayout, IMvxBindingContextOwner
{
    readonly int _itemTemplateId;
    IEnumerable _itemsSource;

    public MvxListView(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
        Orientation = Orientation.Vertical;
        _itemTemplateId = MvxTaskBasedBindingContext.LayoutId(context, attrs, "MvxItemTemplate");
    }

    public MvxTaskBasedBindingContext BindingContext { get; } = new();

    public ICommand ItemClick { get; set; }

    public IEnumerable ItemsSource
    {
        get => _itemsSource;
        set
        {
            if (_itemsSource is INotifyCollectionChanged old)
                old.CollectionChanged -= OnCollectionChanged;
            _itemsSource = value;
            if (value is INotifyCollectionChanged changing)
                changing.CollectionChanged += OnCollectionChanged;
            Refresh();
        }
    }

    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => MvxMainThread.Run(Refresh);

    void Refresh()
    {
        RemoveAllViews();
        BindingContext.Dispose();
        foreach (var item in _itemsSource ?? new object[0])
        {
            var context = new MvxTaskBasedBindingContext { DataContext = item };
            var view = context.BindingInflate(LayoutInflater.From(Context), _itemTemplateId, this, false);
            view.Click += (s, e) =>
            {
                if (ItemClick != null && ItemClick.CanExecute(item))
                    ItemClick.Execute(item);
            };
            AddView(view);
            BindingContext.Own(context);
        }
    }
}
