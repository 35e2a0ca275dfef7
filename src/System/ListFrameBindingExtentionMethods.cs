/*
 * Fluent extensions that attach an adapter to a ListFrame through ExtendBy and return the same
 * frame for chaining. One overload builds a CustomListFrameToListViewAdapter and lets a callback
 * configure it first.
 */
using System;
using SolmeTix;
using SolmeTix.Presentation.Bindings;
using SolmeTix.Presentation.Bindings.List;

namespace System
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public static class ListFrameBindingExtentionMethods
    {
        public static ListFrame<T> WithAdapter<T>(this ListFrame<T> self, IListFrameToListViewAdapter adapter) where T : class
        {
            self.ExtendBy(adapter);
            return self;
        }

        public static ListFrame<T> WithAdapter<T>(this ListFrame<T> self, Action<CustomListFrameToListViewAdapter> setup) where T : class
        {
            var customAdapter = new CustomListFrameToListViewAdapter();
            // The setup callback runs before the adapter is attached, so it is fully configured
            // when ExtendBy receives it.
            setup(customAdapter);
            // The explicit type argument makes ExtendBy use IListFrameToListViewAdapter, the type
            // the first overload passes, instead of the concrete class.
            self.ExtendBy<IListFrameToListViewAdapter>(customAdapter);
            return self;
        }

        public static ListFrame<T> WithAdapter<T>(this ListFrame<T> self, IViewPagerFrameAdapter adapter) where T : class
        {
            self.ExtendBy(adapter);
            return self;
        }
    }
}
