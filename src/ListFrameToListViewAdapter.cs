/*
 * Lets callers customise how list cells, table headers and footers, and section headers and
 * footers are created and bound by assigning delegates instead of writing a subclass. Each
 * override checks its delegate field. When the field is null it falls back to the base class,
 * which forwards the call to a default adapter; otherwise the delegate's result is used. Section
 * header and footer hooks also honour the obsolete fields, but only when the newer field is null.
 * The fields are public and read on every call, so reassigning one affects later calls only.
 */
using System;
using Android.Views;
using Android.Widget;
using Object = Java.Lang.Object;

namespace SolmeTix
{
    public class ListFrameToListViewAdapter<T> : ListFrameToListViewAdapterBase<T>
    {
        /// <summary>
        /// Used only as a fallback when CreateSectionHeaderViewFunc is null.
        /// </summary>
        [Obsolete("Use CreateSectionHeaderViewFunc")]
        public Func<String, View> CreateHeaderViewFunc;

        [Obsolete("Use CreateSectionFooterViewFunc")]
        public Func<String, View> CreateFooterViewFunc;

        [Obsolete("Use BindSectionHeaderViewAction")]
        public Action<View, String> BindHeaderViewAction;

        /// <summary>
        /// Used only as a fallback when BindSectionFooterViewAction is null.
        /// </summary>
        [Obsolete("Use BindSectionFooterViewAction")]
        public Action<View, String> BindFooterViewAction;


        /// <summary>
        /// Receives the cell style string and returns a new cell view; leaving it null keeps the
        /// default cell creation.
        /// </summary>
        public Func<String, View> CreateCellViewFunc;

        public Func<String, View> CreateSectionHeaderViewFunc;

        public Func<String, View> CreateSectionFooterViewFunc;

        public Func<View> CreateTableHeaderViewFunc;

        public Func<View> CreateTableFooterViewFunc;

        /// <summary>
        /// The virtual footer has its own hook, separate from the table footer, and falls back the
        /// same way.
        /// </summary>
        public Func<View> CreateVirtualFooterViewFunc;

        /// <summary>
        /// Receives typed binding arguments; when null, the base class rebuilds untyped arguments
        /// for the default adapter.
        /// </summary>
        public Action<CellBindingArgs<T>> BindCellViewAction;

        public Action<View, String> BindSectionHeaderViewAction;

        public Action<View, String> BindSectionFooterViewAction;

        protected override View CreateCellView(string cellStyle)
        {
            if (CreateCellViewFunc == null)
            {
                return base.CreateCellView(cellStyle);
            }
            return CreateCellViewFunc(cellStyle);
        }

        protected override View CreateTableHeaderView()
        {
            if (CreateTableHeaderViewFunc == null)
            {
                return base.CreateTableHeaderView();
            }
            return CreateTableHeaderViewFunc();
        }

        protected override View CreateTableFooterView()
        {
            if (CreateTableFooterViewFunc == null)
            {
                return base.CreateTableFooterView();
            }
            return CreateTableFooterViewFunc();
        }

        protected override View CreateVirtualFooterView()
        {
            if (CreateVirtualFooterViewFunc == null)
            {
                return base.CreateVirtualFooterView();
            }
            return CreateVirtualFooterViewFunc();
        }

        protected override View CreateSectionHeaderView(String category)
        {
            // The newer delegate takes precedence. With both fields set, only
            // CreateSectionHeaderViewFunc runs; with only CreateHeaderViewFunc set, that one is
            // used; with neither, the base default is used.
            if ((CreateSectionHeaderViewFunc ?? CreateHeaderViewFunc) == null)
            {
                return base.CreateSectionHeaderView(category);
            }
            return (CreateSectionHeaderViewFunc ?? CreateHeaderViewFunc).Invoke(category);
        }

        protected override View CreateSectionFooterView(String category)
        {
            if ((CreateSectionFooterViewFunc ?? CreateFooterViewFunc) == null)
            {
                return base.CreateSectionFooterView(category);
            }
            // Footers use the same precedence as headers, so a set CreateSectionFooterViewFunc
            // hides CreateFooterViewFunc entirely.
            return (CreateSectionFooterViewFunc ?? CreateFooterViewFunc).Invoke(category);
        }

        protected override void BindCellView(CellBindingArgs<T> args)
        {
            if (BindCellViewAction == null)
            {
                base.BindCellView(args);
            }
            else
            {
                BindCellViewAction(args);
            }
        }

        protected override void BindSectionHeaderView(View view, String category)
        {
            // Binding resolves its own pair of fields independently of creation, so a new create
            // delegate can be combined with an obsolete bind delegate.
            if ((BindSectionHeaderViewAction ?? BindHeaderViewAction) == null)
            {
                base.BindSectionHeaderView(view, category);
            }
            else
            {
                (BindSectionHeaderViewAction ?? BindHeaderViewAction)(view, category);
            }
        }

        protected override void BindSectionFooterView(View view, String category)
        {
            // When neither footer bind delegate is set, the view is handed to the default adapter
            // even if a custom delegate created it.
            if ((BindSectionFooterViewAction ?? BindFooterViewAction) == null)
            {
                base.BindSectionFooterView(view, category);
            }
            else
            {
                (BindSectionFooterViewAction ?? BindFooterViewAction)(view, category);
            }
        }
    }
}
