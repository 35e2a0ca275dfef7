/*
 * The fallback adapter used when a list frame supplies none. Every create method returns null, and
 * the section bind methods do nothing. Only cells that implement IBindableCell receive their item.
 */
using Android.Views;

namespace SolmeTix.Presentation.Bindings
{
    public sealed class DefaultListFrameToListViewAdapter : IListFrameToListViewAdapter
    {
        public View CreateCellView(string cellStyle)
        {
            return null;
        }

        public void BindCellView(CellBindingArgs args)
        {
            // A cell of any other type is left unbound, and no error is raised.
            if(!(args.Cell is IBindableCell bindableCell))
                return;

            bindableCell.BindItem(args.Item, args.PositionInSection);
        }

        public View CreateSectionFooterView(string category)
        {
            return null;
        }

        public View CreateSectionHeaderView(string category)
        {
            return null;
        }

        public View CreateVirtualFooterView()
        {
            return null;
        }

        public View CreateTableFooterView()
        {
            // With a null header or footer, ListFrameWithLinearLayoutViewBinder adds no such view
            // to the layout.
            return null;
        }

        public View CreateTableHeaderView()
        {
            return null;
        }

        public void BindSectionFooterView(View view, string category)
        {
            
        }

        public void BindSectionHeaderView(View view, string category)
        {
            
        }
    }



}
