namespace SolmeTix
{
	/// <summary>
	/// Provides a custom implementation of IListFrameToListViewAdapter.
	/// You can either implement IListFrameToListViewAdapter or provide specific Func or Actions to provide the implementation.
	/// </summary>
	public class CustomListFrameToListViewAdapter : IListFrameToListViewAdapter
	{
		/// <summary>
		/// Func called to create a Cell for the specified cell style.
		/// </summary>
		public System.Func<string,Android.Views.View> CreateCellViewFunc { get; set; }

		/// <summary>
		/// Creates a view for a Cell using the specified style.  
		/// Can return null to allow the default Cell Factory to be used.
		/// </summary>
		public Android.Views.View CreateCellView(string cellStyle)
		{
			// Null is returned both when no func is set and when the func itself returns null, and
			// both mean the cell factory builds the cell.
			return CreateCellViewFunc?.Invoke(cellStyle);
		}

		/// <summary>
		/// Action called to bind a Cell with an item.
		/// </summary>
		public System.Action<CellBindingArgs> BindCellViewFunc { get; set; }

		/// <summary>
		/// Function to call to bind the Cell to an item. The default implementation
		/// will attempt to call the BindItem(item) method of the Cell (thus binding it is an IBindableCell is implemented).
		/// </summary>
		/// <param name="args"></param>
		public void BindCellView(CellBindingArgs args)
		{
			// With no custom binder, cells implementing IBindableCell bind themselves; other cells
			// are left unbound without error.
			if (BindCellViewFunc == null)
			{
				(args.Cell as IBindableCell)?.BindItem(args.Item, args.PositionInSection);
				return;
			}
			
			// A supplied binder fully replaces the IBindableCell fallback, so it must bind
			// IBindableCell cells itself if they still need it.
			BindCellViewFunc(args);
		}

		/// <summary>
		/// Func called to create a Section footer cell for a category.
		/// </summary>
		public System.Func<string, Android.Views.View> CreateSectionFooterViewFunc { get; set; }

		/// <summary>
		/// Create a section footer.  Return null to use the default cell factory to create the view.
		/// </summary>
		public Android.Views.View CreateSectionFooterView(string category)
		{
			return CreateSectionFooterViewFunc?.Invoke(category);
		}

		/// <summary>
		/// Func called to create a Section header cell for a category.
		/// </summary>
		public System.Func<string, Android.Views.View> CreateSectionHeaderViewFunc { get; set; }

		/// <summary>
		/// Create a section header.  Return null to use the default cell factory to create the view.
		/// </summary>
		public Android.Views.View CreateSectionHeaderView(string category)
		{
			return CreateSectionHeaderViewFunc?.Invoke(category);
		}

		/// <summary>
		/// Func called to create a virtual footer (a footer on VirtualContentDetailFrame).
		/// </summary>
		public System.Func<Android.Views.View> CreateVirtualFooterViewFunc { get; set; }

		/// <summary>
		/// Create a table virtual view. Return null to use the default cell factory to create the view.
		/// </summary>
		public Android.Views.View CreateVirtualFooterView()
		{
			return CreateVirtualFooterViewFunc?.Invoke();
		}

		/// <summary>
		/// Func called to create a table footer.
		/// </summary>
		public System.Func<Android.Views.View> CreateTableFooterViewFunc { get; set; }

		/// <summary>
		/// Create a table footer.  Return null to use the default cell factory to create the view.
		/// </summary>
		public Android.Views.View CreateTableFooterView()
		{
			return CreateTableFooterViewFunc?.Invoke();
		}

		/// <summary>
		/// Func called to create a table header.
		/// </summary>
		public System.Func<Android.Views.View> CreateTableHeaderViewFunc { get; set; }

		/// <summary>
		/// Create a table header.  Return null to use the default cell factory to create the view.
		/// </summary>
		public Android.Views.View CreateTableHeaderView()
		{
			return CreateTableHeaderViewFunc?.Invoke();
		}

		/// <summary>
		/// Action called to bind a section footer to a category.
		/// </summary>
		public System.Action<Android.Views.View, string> BindSectionFooterViewFunc { get; set; }

		/// <summary>
		/// Binds the provided view to the category.  This is only called if CreateSectionFooterView did not return null.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="category"></param>
		public void BindSectionFooterView(Android.Views.View view, string category)
		{
			// With no binder set the footer view keeps whatever content it was created with.
			BindSectionFooterViewFunc?.Invoke(view, category);
		}

		/// <summary>
		/// Action called to bind a section header to a category.
		/// </summary>
		public System.Action<Android.Views.View, string> BindSectionHeaderViewFunc { get; set; }

		/// <summary>
		/// Binds the provided view to the category.  This is only called if CreateSectionHeaderView did not return null.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="category"></param>
		public void BindSectionHeaderView(Android.Views.View view, string category)
		{
			// With no binder set the header view keeps whatever content it was created with.
			BindSectionHeaderViewFunc?.Invoke(view, category);
		}
	}
}
