// Stands in for Android.OS (one main Looper thread, Handler, fds, wake locks, Process), Android.Util, Android.Provider and Android.Manifest/Resource.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AndroidHost;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }
    public interface IParcelable { }

    // the main thread: one thread running a queue ordered by time
    public sealed class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; internal set; }
        public static Looper MyLooper() => MainLooper?.thread == Thread.CurrentThread ? MainLooper : null;
        readonly Thread thread;
        readonly List<(long due, Action a)> q = new();
        long busy;
        bool running;

        internal Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        internal void Post(Action a, long delay)
        {
            lock (q)
            {
                long due = Environment.TickCount64 + delay;
                int i = q.FindIndex(e => e.due > due);
                q.Insert(i < 0 ? q.Count : i, (due, a));
                busy = Environment.TickCount64;
                Monitor.Pulse(q);
            }
        }

        // quiet: nothing due soon and idle for 500 ms (background pollers run every ~400 ms)
        internal bool Quiet()
        {
            lock (q)
            {
                long now = Environment.TickCount64;
                return !running && (q.Count == 0 || q[0].due > now + 500) && now - busy > 500;
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new Ctx(this));
            while (true)
            {
                Action a;
                lock (q)
                {
                    long now;
                    while (q.Count == 0 || q[0].due > (now = Environment.TickCount64))
                        Monitor.Wait(q, q.Count == 0 ? -1 : (int)Math.Max(1, q[0].due - Environment.TickCount64));
                    a = q[0].a;
                    q.RemoveAt(0);
                    running = true;
                }
                try { a(); }
                catch (Exception e) { Device.Current?.Crash(e); }
                lock (q) { running = false; busy = Environment.TickCount64; }
            }
        }

        sealed class Ctx : SynchronizationContext
        {
            readonly Looper l;
            public Ctx(Looper l) { this.l = l; }
            public override void Post(SendOrPostCallback d, object s) => l.Post(() => d(s), 0);
            public override void Send(SendOrPostCallback d, object s) => Device.Current.OnMain(() => d(s));
        }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper l;
        public Handler(Looper looper) { l = looper; }
        public bool Post(Action a) { l.Post(a, 0); return true; }
        public bool PostDelayed(Action a, long ms) { l.Post(a, ms); return true; }
    }

    public static class Build
    {
        /// <summary>
        /// The SDK level is fixed at 29, whatever the device, so version checks in callers always
        /// take the API 29 path.
        /// </summary>
        public static class VERSION { public static int SdkInt => 29; }
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(Stream s) { FileDescriptor = new Java.IO.FileDescriptor(s); }
        public Java.IO.FileDescriptor FileDescriptor { get; }
        public void Close() => FileDescriptor.S.Dispose();
    }

    public enum WakeLockFlags { Full = 26 }

    public class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags f, string tag) => new WakeLock { tag = tag };
        public class WakeLock : Java.Lang.Object
        {
            internal string tag;
            public void Acquire() => Device.Current.Locks.Add(tag);
            public void Release() => Device.Current.Locks.Remove(tag);
        }
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;
        // ends the app on the device, not the test process
        public static void KillProcess(int pid) => Device.Current.Kill();
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }
    public enum ComplexUnitType { Px, Dip, Sp }
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Density is fixed at 1 and DensityDpi at 160. Android reports the real screen's values,
        /// so dip and px sizes are always equal here.
        /// </summary>
        public float Density => 1f;
        public int DensityDpi => 160;
    }
}

namespace Android.Provider
{
    public sealed class Settings { }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
    public static class Resource
    {
        public static class Drawable { public const int IcDialogInfo = 17301659; }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags { Implicit = 1 }
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool ShowSoftInput(Views.View view, ShowFlags flags) => Device.Current.Keyboard = true;
        public bool HideSoftInputFromWindow(object windowToken, HideSoftInputFlags flags) { Device.Current.Keyboard = false; return true; }
    }
}
