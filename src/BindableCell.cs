/*
 * Base for Android list cells: the content view is built and added once, at construction, to fill
 * this FrameLayout, and view models arrive untyped through IBindableCell and are passed on as T.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SolmeTix
{
    public abstract class BindableCell<T> : FrameLayout, IBindableCell, IUnbindable where T : class
    {
        public BindableCell(Context context) : base(context)
        {
            // Runs inside the base constructor, so overrides cannot rely on anything a subclass
            // constructor body sets.
            Content = CreateContentView();

            AddView(Content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public abstract View CreateContentView();

        public abstract void Bind(T viewModel, ItemPositionEnum itemPosition);

        protected View Content { get; private set; }

        public virtual void Unbind()
        {
        }

        void IBindableCell.BindItem(object viewModel, ItemPositionEnum position)
        {
            // A null viewModel reaches Bind as null, while a non-null object of another type
            // throws InvalidCastException.
            Bind((T)viewModel, position);
        }
    }
}
