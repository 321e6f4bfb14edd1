// Stands in for MvvmCross's MvxFragmentPresentationAttribute and MvxPopBackStack.
using System;

namespace MvvmCross.Platforms.Android.Presenters.Attributes;

public enum MvxPopBackStack
{
    Inclusive = 1
}

[AttributeUsage(AttributeTargets.Class)]
public class MvxFragmentPresentationAttribute : Attribute
{
    /// <summary>
    /// MvvmCross's attribute takes more settings, such as a tag and animations; this stub keeps
    /// only these four.
    /// </summary>
    public MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = 0, bool addToBackStack = false,
        MvxPopBackStack popBackStackImmediateFlag = (MvxPopBackStack)(-1))
    {
        ActivityHostViewModelType = activityHostViewModelType;
        FragmentContentId = fragmentContentId;
        AddToBackStack = addToBackStack;
        PopBackStackImmediateFlag = popBackStackImmediateFlag;
    }

    public Type ActivityHostViewModelType { get; set; }
    public int FragmentContentId { get; set; }
    public bool AddToBackStack { get; set; }
    public MvxPopBackStack PopBackStackImmediateFlag { get; set; }
}
