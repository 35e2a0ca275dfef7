/*
 * A cell bound to an item with its section position, and unbindable.
 */
using System.Abstractions;

namespace SolmeTix.Presentation
{
    public interface IBindableCell : IUnbindable
    {
        void BindItem(object viewModel, ItemPositionEnum position);
    }
}
