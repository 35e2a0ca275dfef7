/*
 * Binds list items to cells that implement IBindableCell, and supplies no views of its own: every
 * create method returns null and both section bind methods do nothing.
 */
using System;
using Android.Views;
using SolmeTix.Presentation.Bindings;
using SolmeTix.Presentation.Reactive;
using SolmeTix.Presentation.Bindings.Components;

namespace SolmeTix.Presentation.Bindings
{
    public sealed class DefaultListFrameToUITableViewAdapter : IListFrameToListViewAdapter
    {
        public Android.Views.View CreateCellView(String cellStyle)
        {
            // Returns null for every style, so this adapter never creates cell views.
            return null;
        }

        public void BindCellView(CellBindingArgs args)
        {
            // A null cell fails this pattern match too, so null cells and cells that are not
            // IBindableCell are skipped without error.
            if(!(args.Cell is IBindableCell cell))
            {
                return;
            }
            
            // The cell gets the item together with its position inside its section.
            cell.BindItem(args.Item,args.PositionInSection);      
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
