/*
 * Contract an adapter fulfils so a list frame can create and bind cell, table header, table
 * footer, virtual footer and per-category section views, with CellBindingArgs bundling the item,
 * style, view, position and category for one cell bind.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace SolmeTix
{
    public struct CellBindingArgs
    {
        public object Item;
        public string Style;
        public View Cell;
        public ItemPositionEnum PositionInSection;
        public string Category;
    }
    public interface IListFrameToListViewAdapter
    {
        View CreateCellView(string cellStyle);
        void BindCellView(CellBindingArgs args);
        View CreateTableHeaderView();
        View CreateTableFooterView();
        View CreateVirtualFooterView();
        View CreateSectionFooterView(string category);
        View CreateSectionHeaderView(string category);

        /// <summary>
        /// Section header and footer views are created and bound per category string.
        /// </summary>
        void BindSectionFooterView(View view, string category);

        void BindSectionHeaderView(View view, string category);
    }
}
