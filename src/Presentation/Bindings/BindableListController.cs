/*
 * Declares the data handed to a cell when it is bound, and the contract a list adapter uses to
 * create and bind cell, table and section header or footer views.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Abstractions;
using System.ComponentModel;
using static System.DelegateExtentionMethods;
using static Android.Resource;
using AView = global::Android.Views.View;

namespace SolmeTix.Presentation.Bindings
{
    /// <summary>
    /// Bundles one item with its cell view, its position within the section and its section's
    /// category for BindCellView.
    /// </summary>
    public struct CellBindingArgs
    {
        public object Item;
        public AView Cell;
        public ItemPositionEnum PositionInSection;
        public string Category;
    }

    public interface IListFrameToListViewAdapter
    {
        AView CreateCellView(string cellStyle);
        void BindCellView(CellBindingArgs args);
        AView CreateTableHeaderView();
        AView CreateTableFooterView();
        AView CreateVirtualFooterView();
        /// <summary>
        /// Section views are created and bound per category string.
        /// </summary>
        AView CreateSectionFooterView(string category);
        AView CreateSectionHeaderView(string category);
        void BindSectionFooterView(AView view, string category);
        void BindSectionHeaderView(AView view, string category);
    }
}
