/*
 * A list adapter in which each hook can be replaced by assigning a public delegate field. Every
 * call reads the field at that moment, and a null field falls back to the base class
 * implementation. Section headers and footers first use their section-specific delegate, then the
 * generic Header or Footer delegate.
 */
using System;
using Android.Views;

namespace SolmeTix.Presentation.Bindings
{
    public class ListFrameToListViewAdapter<T> : ListFrameToListViewAdapterBase<T>
    {
        /// <summary>
        /// Used for section headers only when CreateSectionHeaderViewFunc is null; table headers
        /// never use it.
        /// </summary>
        public Func<string, View> CreateHeaderViewFunc;
        public Func<string, View> CreateFooterViewFunc;
        /// <summary>
        /// Used for binding section headers only when BindSectionHeaderViewAction is null.
        /// </summary>
        public Action<View, string> BindHeaderViewAction;
        public Action<View, string> BindFooterViewAction;
        public Func<string, View> CreateCellViewFunc;
        public Func<string, View> CreateSectionHeaderViewFunc;
        public Func<string, View> CreateSectionFooterViewFunc;
        /// <summary>
        /// Has no generic fallback: when null, the base table header is used.
        /// </summary>
        public Func<View> CreateTableHeaderViewFunc;
        public Func<View> CreateTableFooterViewFunc;
        public Func<View> CreateVirtualFooterViewFunc;
        /// <summary>
        /// Receives the typed arguments, with Item already cast to T.
        /// </summary>
        public Action<CellBindingArgs<T>> BindCellViewAction;
        public Action<View, string> BindSectionHeaderViewAction;
        public Action<View, string> BindSectionFooterViewAction;

        protected override View CreateCellView(string cellStyle)
        {
            return CreateCellViewFunc == null ? base.CreateCellView(cellStyle) : CreateCellViewFunc(cellStyle);
        }

        protected override View CreateTableHeaderView()
        {
            return CreateTableHeaderViewFunc == null ? base.CreateTableHeaderView() : CreateTableHeaderViewFunc();
        }

        protected override View CreateTableFooterView()
        {
            return CreateTableFooterViewFunc == null ? base.CreateTableFooterView() : CreateTableFooterViewFunc();
        }

        protected override View CreateVirtualFooterView()
        {
            return CreateVirtualFooterViewFunc == null ? base.CreateVirtualFooterView() : CreateVirtualFooterViewFunc();
        }

        protected override View CreateSectionHeaderView(string category)
        {
            // Example: with only CreateHeaderViewFunc set, the header for category "A" is
            // CreateHeaderViewFunc("A"). With both fields null, base.CreateSectionHeaderView("A")
            // is used.
            return (CreateSectionHeaderViewFunc ?? CreateHeaderViewFunc) == null ? base.CreateSectionHeaderView(category) : (CreateSectionHeaderViewFunc ?? CreateHeaderViewFunc)(category);
        }

        protected override View CreateSectionFooterView(string category)
        {
            // Same rule as for headers: the section-specific delegate wins over
            // CreateFooterViewFunc, and the base method is used when both are null.
            return (CreateSectionFooterViewFunc ?? CreateFooterViewFunc) == null ? base.CreateSectionFooterView(category) : (CreateSectionFooterViewFunc ?? CreateFooterViewFunc)(category);
        }

        protected override void BindCellView(CellBindingArgs<T> args)
        {
            if (BindCellViewAction == null)
                base.BindCellView(args);
            else
                BindCellViewAction(args);
        }

        protected override void BindSectionHeaderView(View view, string category)
        {
            // The section-specific action is preferred, then BindHeaderViewAction, then the base
            // method.
            if ((BindSectionHeaderViewAction ?? BindHeaderViewAction) == null)
                base.BindSectionHeaderView(view, category);
            else
                (BindSectionHeaderViewAction ?? BindHeaderViewAction)(view, category);
        }

        protected override void BindSectionFooterView(View view, string category)
        {
            if ((BindSectionFooterViewAction ?? BindFooterViewAction) == null)
                base.BindSectionFooterView(view, category);
            else
                (BindSectionFooterViewAction ?? BindFooterViewAction)(view, category);
        }
    }



}
