/*
 * Implements the list adapter interface explicitly and routes each interface call to a matching
 * protected virtual method, so subclasses override the protected versions rather than the
 * interface members. The default body of each virtual method forwards to a
 * DefaultListFrameToListViewAdapter, which the constructor creates and the instance keeps for its
 * lifetime. Cell binding converts its arguments in both directions: the interface call wraps the
 * untyped arguments in CellBindingArgs<T>, and the default BindCellView builds fresh untyped
 * arguments from the typed ones.
 */
using System;
using Android.Views;
using Android.Widget;

namespace SolmeTix
{
    public abstract class ListFrameToListViewAdapterBase<T> : IListFrameToListViewAdapter
    {
        /// <summary>
        /// Created once per instance and never replaced; every default implementation below
        /// delegates to it.
        /// </summary>
        private readonly IListFrameToListViewAdapter _defaultAdapter;

        public ListFrameToListViewAdapterBase()
        {
            _defaultAdapter = new DefaultListFrameToListViewAdapter();
        }

        #region IListFrameToListViewAdapter

        View IListFrameToListViewAdapter.CreateCellView(string cellStyle)
        {
            return CreateCellView(cellStyle);
        }

        /// <summary>
        /// This is the only interface member that changes its argument: the untyped arguments are
        /// wrapped so that overrides receive CellBindingArgs&lt;T&gt;.
        /// </summary>
        void IListFrameToListViewAdapter.BindCellView(CellBindingArgs args)
        {
            BindCellView(new CellBindingArgs<T>(args));
        }

        View IListFrameToListViewAdapter.CreateTableFooterView()
        {
            return CreateTableFooterView();
        }

        View IListFrameToListViewAdapter.CreateVirtualFooterView()
        {
            return CreateVirtualFooterView();
        }

        View IListFrameToListViewAdapter.CreateTableHeaderView()
        {
            return CreateTableHeaderView();
        }

        View IListFrameToListViewAdapter.CreateSectionFooterView(String category)
        {
            return CreateSectionFooterView(category);
        }

        View IListFrameToListViewAdapter.CreateSectionHeaderView(String category)
        {
            return CreateSectionHeaderView(category);
        }

        void IListFrameToListViewAdapter.BindSectionFooterView(View view, String category)
        {
            BindSectionFooterView(view, category);
        }

        void IListFrameToListViewAdapter.BindSectionHeaderView(View view, String category)
        {
            BindSectionHeaderView(view, category);
        }

        #endregion

        #region Interface

        /// <summary>
        /// Overriding any one of these virtual methods leaves the others on the default adapter, so
        /// a subclass can customise a single part.
        /// </summary>
        protected virtual View CreateCellView(string cellStyle)
        {
            return _defaultAdapter.CreateCellView(cellStyle);
        }

        protected virtual void BindCellView(CellBindingArgs<T> args)
        {
            // The untyped arguments are rebuilt from four properties: Item, PositionInSection,
            // Cell and Category. These are all the default adapter receives.
            _defaultAdapter.BindCellView(new CellBindingArgs
                                             {
                                                 Item = args.Item,
                                                 PositionInSection = args.PositionInSection,
                                                 Cell = args.Cell,
                                                 Category = args.Category
                                             });
        }

        /// <summary>
        /// The table header, table footer and virtual footer take no arguments, and their defaults
        /// come directly from the default adapter.
        /// </summary>
        protected virtual View CreateTableFooterView()
        {
            return _defaultAdapter.CreateTableFooterView();
        }

        protected virtual View CreateVirtualFooterView()
        {
            return _defaultAdapter.CreateVirtualFooterView();
        }

        protected virtual View CreateTableHeaderView()
        {
            return _defaultAdapter.CreateTableHeaderView();
        }

        protected virtual View CreateSectionFooterView(String category)
        {
            return _defaultAdapter.CreateSectionFooterView(category);
        }

        protected virtual View CreateSectionHeaderView(String category)
        {
            return _defaultAdapter.CreateSectionHeaderView(category);
        }

        /// <summary>
        /// Section bind methods pass the view and category through unchanged to the default
        /// adapter.
        /// </summary>
        protected virtual void BindSectionFooterView(View view, String category)
        {
            _defaultAdapter.BindSectionFooterView(view, category);
        }

        protected virtual void BindSectionHeaderView(View view, String category)
        {
            _defaultAdapter.BindSectionHeaderView(view, category);
        }

        #endregion
    }
}
