// Stands in for MvvmCross's static Mvx (the IoC provider) and its main thread dispatcher.
using System;
using Android.OS;
using MvvmCross.IoC;

namespace MvvmCross;

public static class Mvx
{
    public static IMvxIoCProvider IoCProvider { get; set; } = new MvxIoCProvider();
}

internal static class MvxMainThread
{
    public static void Run(Action action)
    {
        if (Looper.MyLooper() == Looper.MainLooper)
            action();
        else
            new Handler(Looper.MainLooper).Post(action);
    }
}
