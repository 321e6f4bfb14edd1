// Stands in for AndroidX.Fragment: fragments with their lifecycle and a FragmentManager with a real back stack.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidHost;

namespace AndroidX.Fragment.App;

public class Fragment : Java.Lang.Object
{
    internal int L, Nest, moves; // L: 0 none 1 created 2 view 3 resumed; Nest: back stack records holding it; moves: a newer move stops an older one
    public FragmentActivity Activity { get; internal set; }
    public Context Context => Activity;
    public View View { get; private set; }
    public string Tag { get; internal set; }
    public int Id { get; internal set; }
    public Resources Resources => Activity.Resources;
    public string GetString(int resId) => Activity.GetString(resId);
    public void StartActivityForResult(Intent intent, int requestCode) => Device.Current.Start(intent, this, requestCode);
    /// <summary>
    /// Only the request is recorded, and no permission result is ever delivered to the fragment.
    /// </summary>
    public void RequestPermissions(string[] permissions, int requestCode) => Device.Current.StartedIntents.Add("request " + string.Join(",", permissions));

    public virtual void OnCreate(Bundle savedInstanceState) { }
    public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
    public virtual void OnStart() { }
    public virtual void OnResume() { }
    public virtual void OnPause() { }
    public virtual void OnStop() { }
    public virtual void OnDestroyView() { }
    public virtual void OnDestroy() { }
    public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }

    internal void MoveTo(int target)
    {
        int move = ++moves;
        while (L < target && move == moves)
            switch (++L)
            {
                case 1: OnCreate(null); break;
                case 2:
                    var c = Activity.FindViewById(Id) as ViewGroup ?? throw new InvalidOperationException("No view found for id " + Id + " for fragment " + GetType().Name);
                    View = OnCreateView(Activity.LayoutInflater, c, null);
                    if (View != null) c.AddView(View);
                    // OnViewCreated runs even when OnCreateView returned null. AndroidX calls it
                    // only when there is a view.
                    OnViewCreated(View, null);
                    OnStart();
                    break;
                case 3: OnResume(); break;
            }
        while (L > target && move == moves)
            switch (L--)
            {
                case 3: OnPause(); break;
                case 2: OnStop(); OnDestroyView(); View?.Parent?.RemoveView(View); View = null; break;
                case 1: OnDestroy(); break;
            }
    }
}

public class FragmentTransaction : Java.Lang.Object
{
    readonly FragmentManager fm;
    internal readonly List<(int c, Fragment f, string tag, bool replace)> Ops = new();
    internal string Name;
    internal bool Stack;
    internal FragmentTransaction(FragmentManager fm) { this.fm = fm; }
    public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { Ops.Add((containerViewId, fragment, tag, true)); return this; }
    public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { Ops.Add((containerViewId, fragment, tag, false)); return this; }
    public FragmentTransaction AddToBackStack(string name) { Stack = true; Name = name; return this; }
    /// <summary>
    /// Commit runs the transaction at once and returns 0. AndroidX queues it for the main thread
    /// and returns the back stack entry id, or a negative number when the transaction is not added
    /// to the back stack.
    /// </summary>
    public int Commit() { fm.Run(this); return 0; }
    public int CommitAllowingStateLoss() => Commit();
    public void CommitNow() => fm.Run(this);
}

// real back stack: each record keeps what it added/removed and is replayed backwards on pop
public class FragmentManager : Java.Lang.Object
{
    readonly FragmentActivity act;
    internal readonly List<Fragment> Added = new(), Active = new();
    readonly List<Record> stack = new();
    internal FragmentManager(FragmentActivity a) { act = a; }

    public int BackStackEntryCount => stack.Count;
    public IBackStackEntry GetBackStackEntryAt(int index) => stack[index];
    public FragmentTransaction BeginTransaction() => new(this);
    public Fragment FindFragmentById(int id) => Added.LastOrDefault(f => f.Id == id) ?? Active.LastOrDefault(f => f.Id == id);
    public Fragment FindFragmentByTag(string tag) => Added.LastOrDefault(f => f.Tag == tag) ?? Active.LastOrDefault(f => f.Tag == tag);
    int queued;

    // PopBackStack is queued and runs with the others on the next turn, as on Android
    public void PopBackStack()
    {
        if (queued++ == 0) Device.Current.Post(Flush);
    }

    void Flush()
    {
        int n = queued;
        queued = 0;
        if (n > 0) PopTo(Math.Max(0, stack.Count - n));
    }

    public bool PopBackStackImmediate() { Flush(); return PopTo(stack.Count - 1); }

    public bool PopBackStackImmediate(string name, int flags)
    {
        Flush();
        int i = stack.FindLastIndex(r => r.Name == name);
        return i >= 0 && PopTo((flags & 1) == 1 ? i : i + 1);
    }

    // the popped records run together: fragments passed on the way get no view
    bool PopTo(int index)
    {
        if (index < 0 || index >= stack.Count) return false;
        var left = new List<Fragment>();
        while (stack.Count > index)
        {
            var r = stack[^1];
            stack.RemoveAt(stack.Count - 1);
            foreach (var (f, gone) in Enumerable.Reverse(r.Ops))
            {
                f.Nest--;
                Added.Remove(f);
                left.Add(f);
                foreach (var g in gone) { g.Nest--; Added.Remove(g); Added.Add(g); }
            }
        }
        left.Where(f => !Added.Contains(f)).ToList().ForEach(Remove);
        Drive();
        return true;
    }

    internal void Run(FragmentTransaction t)
    {
        Flush();
        var r = new Record { Name = t.Name };
        foreach (var (c, f, tag, replace) in t.Ops)
        {
            var gone = replace ? Added.Where(x => x.Id == c).ToList() : new List<Fragment>();
            if (t.Stack) { f.Nest++; gone.ForEach(g => g.Nest++); }
            gone.ForEach(Remove);
            f.Id = c;
            f.Tag = tag;
            f.Activity = act;
            Add(f);
            r.Ops.Add((f, gone));
        }
        if (t.Stack) stack.Add(r);
    }

    void Add(Fragment f)
    {
        Added.Remove(f);
        Added.Add(f);
        if (!Active.Contains(f)) Active.Add(f);
        f.MoveTo(act.State);
    }

    void Remove(Fragment f)
    {
        Added.Remove(f);
        f.MoveTo(f.Nest > 0 ? 1 : 0);
        if (f.Nest == 0) Active.Remove(f);
    }

    // a stopped activity keeps its fragment views
    internal void Drive()
    {
        foreach (var f in Added.ToList()) f.MoveTo(act.State == 1 && f.L >= 2 ? 2 : act.State);
    }

    public interface IBackStackEntry { string Name { get; } }
    class Record : IBackStackEntry
    {
        public string Name { get; init; }
        public readonly List<(Fragment f, List<Fragment> gone)> Ops = new();
    }
}

public class FragmentActivity : Activity
{
    public FragmentActivity() { SupportFragmentManager = new FragmentManager(this); }
    public FragmentManager SupportFragmentManager { get; }
    internal override void Drive() => SupportFragmentManager.Drive();
    public override void OnBackPressed()
    {
        if (!SupportFragmentManager.PopBackStackImmediate()) Finish();
    }
}
