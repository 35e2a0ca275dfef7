// Generated code.  Do not modify.
namespace SolmeTix.Generated
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Diagnostics.CodeAnalysis;
    using SolmeTix;
    using SolmeTix.Trimming;
    /// <summary>
    /// Holds a single initializer that registers the SolmeTix.Android assembly's widget and binder
    /// types with ReflectionTypes.
    /// </summary>
    internal static class ReflectionRegistration
    {
        /// <summary>
        /// ModuleInitializer makes the runtime call Initialize when this module loads, before other
        /// code in it runs. Each DynamicDependency tells the IL trimmer to keep the named member of
        /// the named type in the SolmeTix.Android assembly, for example SetViewPager and
        /// ScrollToTab on SlidingTabLayout, so these members survive trimming even with no direct
        /// call to them. Every type named in these attributes is also registered below.
        /// </summary>
        [ModuleInitializer]
        [DynamicDependency("DispatchTouchEvent", "Android.Widget.CustomViewPager", "SolmeTix.Android")]
        [DynamicDependency("SetCustomTabColorizer", "Android.Widget.SlidingTabLayout", "SolmeTix.Android")]
        [DynamicDependency("SetSelectedIndicatorColors", "Android.Widget.SlidingTabLayout", "SolmeTix.Android")]
        [DynamicDependency("SetDividerColors", "Android.Widget.SlidingTabLayout", "SolmeTix.Android")]
        [DynamicDependency("SetOnPageChangeListener", "Android.Widget.SlidingTabLayout", "SolmeTix.Android")]
        [DynamicDependency("SetCustomTabView", "Android.Widget.SlidingTabLayout", "SolmeTix.Android")]
        [DynamicDependency("SetViewPager", "Android.Widget.SlidingTabLayout", "SolmeTix.Android")]
        [DynamicDependency("SetTabText", "Android.Widget.SlidingTabLayout", "SolmeTix.Android")]
        [DynamicDependency("ScrollToTab", "Android.Widget.SlidingTabLayout", "SolmeTix.Android")]
        [DynamicDependency("SetCustomTabColorizer", "Android.Widget.SlidingTabStrip", "SolmeTix.Android")]
        [DynamicDependency("SetSelectedIndicatorColors", "Android.Widget.SlidingTabStrip", "SolmeTix.Android")]
        [DynamicDependency("SetDividerColors", "Android.Widget.SlidingTabStrip", "SolmeTix.Android")]
        [DynamicDependency("OnViewPagerPageChanged", "Android.Widget.SlidingTabStrip", "SolmeTix.Android")]
        [DynamicDependency("Red", "Android.Widget.SlidingTabStrip", "SolmeTix.Android")]
        [DynamicDependency("Green", "Android.Widget.SlidingTabStrip", "SolmeTix.Android")]
        [DynamicDependency("Blue", "Android.Widget.SlidingTabStrip", "SolmeTix.Android")]
        [DynamicDependency("LinkifyHtml", "SolmeTix.Presentation.Bindings.HtmlFormatedTextFrameWithTextViewBinder", "SolmeTix.Android")]
        internal static void Initialize()
        {
            // Each line resolves a type by its assembly-qualified name and passes it to
            // ReflectionTypes.Register. throwOnError: true makes a wrong or removed name throw
            // during module initialization instead of returning null, which the null-forgiving
            // operator relies on. Names must match exactly, namespace included: these first three
            // widget types sit in the Android.Widget namespace although they belong to the
            // SolmeTix.Android assembly.
            ReflectionTypes.Register(Type.GetType("Android.Widget.CustomViewPager, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("Android.Widget.SlidingTabLayout, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("Android.Widget.SlidingTabStrip, SolmeTix.Android", throwOnError: true)!);
            // From here the entries come from SolmeTix namespaces; across the whole list they are
            // ordered by ordinal comparison of the full type name, which is why the
            // SolmeTix.Presentation.Bindings types fall between ListFrameWithRecyclerViewBinder
            // and ProgressBarFrameWithProgressBarBinder.
            ReflectionTypes.Register(Type.GetType("SolmeTix.Base64ImageFrameWithImageViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.ButtonFrameWithEditTextBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.ByteArrayImageFrameWithImageViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.CheckBoxFrameWithSwitchBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.CheckBoxWithCheckBoxFrameBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.CommandFrameWithItemMenuActionViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.CommandFrameWithViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.DateTimeFrameWithEditTextBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.FrameStateWithViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.ListFrameWithLinearLayoutViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.ListFrameWithListViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.ListFrameWithRecyclerViewBinder, SolmeTix.Android", throwOnError: true)!);
            // CheckBoxFrameWithMenuItemBinder and MenuItemBinder both take an Android IMenuItem as
            // their view.
            ReflectionTypes.Register(Type.GetType("SolmeTix.Presentation.Bindings.CheckBoxFrameWithMenuItemBinder, SolmeTix.Android", throwOnError: true)!);
            // LinkifyHtml, kept by the last DynamicDependency above, belongs to this type.
            ReflectionTypes.Register(Type.GetType("SolmeTix.Presentation.Bindings.HtmlFormatedTextFrameWithTextViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.Presentation.Bindings.MenuItemBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.Presentation.Bindings.TextEditorFrameWithMenuItemBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.ProgressBarFrameWithProgressBarBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.ProgressBarFrameWithSeekBarBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.RadioGroupFrameWithRadioGroupBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.RefreshableFrameWithSwipeRefreshLayoutBinder, SolmeTix.Android", throwOnError: true)!);
            // SharedPreferencesKeyValueStore, the IAppKeyValueStore backed by Android shared
            // preferences, is the one entry in the list that is neither a widget type nor a
            // binder.
            ReflectionTypes.Register(Type.GetType("SolmeTix.SharedPreferencesKeyValueStore, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.SpinnerWithISelectorFrameBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.StringWithTextViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.TextEditorFrameWithEditTextBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.TextFrameWithMenuItemBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.TextFrameWithTextViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.TextFrameWithToolbarBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.UnbindableViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.UriImageFrameWithImageViewBinder, SolmeTix.Android", throwOnError: true)!);
            // WebFrameWithWebViewBinder, which links an IWebFrame to a WebView and serves as that
            // frame's IWebManager, is registered here.
            ReflectionTypes.Register(Type.GetType("SolmeTix.WebFrameWithWebViewBinder, SolmeTix.Android", throwOnError: true)!);
            ReflectionTypes.Register(Type.GetType("SolmeTix.WebViewWithStringBinder, SolmeTix.Android", throwOnError: true)!);
            // Last of 35 registrations: three widget types followed by 32 types from SolmeTix
            // namespaces.
            ReflectionTypes.Register(Type.GetType("SolmeTix.WebViewWithTextFrameBinder, SolmeTix.Android", throwOnError: true)!);
        }
    }
}
