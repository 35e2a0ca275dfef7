// Stand-in for the Android platform (Mono.Android): the application and its activities. An
// activity is created with `new`, as the system would create it; its content view sits in a
// FrameLayout whose id is Android.Resource.Id.Content.
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        static readonly Lazy<Application> s_application = new(() =>
        {
            var platform = new ContextImpl();
            var application = new Application(platform);
            platform.Application = application;
            return application;
        });

        Application(ContextImpl platform) : base(platform)
        {
        }

        /// <summary>The application context the platform provides (created on first use).</summary>
        public static Context Context => s_application.Value;

        internal static ContextImpl Platform => (ContextImpl)s_application.Value.BaseContext;
    }

    public class Activity : ContextThemeWrapper
    {
        readonly FrameLayout _content;
        LayoutInflater _inflater;

        public Activity() : base(Application.Context, 0)
        {
            _content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
        }

        public LayoutInflater LayoutInflater => _inflater ??= new LayoutInflater(this);

        public View FindViewById(int id) => _content.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => _content.FindViewById<T>(id);

        public virtual void SetContentView(View view)
        {
            _content.RemoveAllViews();
            _content.AddView(view);
        }

        public virtual void SetContentView(int layoutResID)
        {
            _content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, _content, true);
        }
    }

    public enum Result
    {
        FirstUser = 1,
        Ok = -1,
        Canceled = 0,
    }
}
