/*
 * The typed form of the untyped CellBindingArgs. The constructor copies every field and casts Item
 * to T, so an Item that is not a T throws InvalidCastException.
 */
using Android.Views;

namespace SolmeTix.Presentation.Bindings
{
    public struct CellBindingArgs<T> 
    {
        public T Item;
        public View Cell;
        public ItemPositionEnum PositionInSection;
        public string Category;

        internal CellBindingArgs(CellBindingArgs source)
        {
            Item = (T)source.Item;
            Cell = source.Cell;
            PositionInSection = source.PositionInSection;
            Category = source.Category;
        }
    }



}
