/*
 * Contract for a cell that binds a view model together with an ItemPositionEnum value and, through
 * IUnbindable, can be unbound again.
 */
using System;
using Android.Views;
using Java.Interop;
using Java.Lang;
using Exception = System.Exception;

namespace SolmeTix
{
    public interface IBindableCell : IUnbindable
    {
        void BindItem(object viewModel, ItemPositionEnum position);
    }
}
