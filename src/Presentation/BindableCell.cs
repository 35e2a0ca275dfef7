/*
 * A list cell base that builds its content view once, in the constructor, and stretches it over
 * the whole cell. Untyped callers reach it through IBindableCell.BindItem, which casts the item to
 * T and passes it on to the typed Bind.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

namespace SolmeTix.Presentation
{
    public abstract class BindableCell<T> : FrameLayout, IBindableCell, IUnbindable where T : class
    {
        protected View Content { get; private set; }

        public BindableCell(Context context) : base(context)
        {
            // CreateContentView runs from this base constructor, before any subclass constructor
            // body, so an override cannot use fields that the subclass constructor sets.
            Content = CreateContentView();
            this.AddView(Content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public abstract View CreateContentView();

        public virtual void Unbind()
        {
        }

        public abstract void Bind(T viewModel, ItemPositionEnum itemPosition);

        void IBindableCell.BindItem(object viewModel, ItemPositionEnum position)
        {
            // A null item passes through as null, while an item of any other type throws
            // InvalidCastException.
            Bind((T)viewModel, position);
        }
    }



}
