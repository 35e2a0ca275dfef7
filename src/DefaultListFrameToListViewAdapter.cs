namespace SolmeTix
{
	/// <summary>
	/// The default implementation of an ListFrameToListViewAdapter.
	/// </summary>
	public sealed class DefaultListFrameToListViewAdapter : IListFrameToListViewAdapter
	{
		/// <summary>
		/// Returns null so the Cell is created by the Cell factory.
		/// </summary>
		/// <param name="cellStyle"></param>
		public Android.Views.View CreateCellView(string cellStyle)
		{
			return null;
		}

		/// <summary>
		/// Calls the IBindableCell implementation's BindItem with the supplied item if implemented.
		/// </summary>
		/// <param name="args"></param>
		public void BindCellView(CellBindingArgs args)
		{
			// Cells that do not implement IBindableCell are skipped silently rather than rejected.
			if (!(args.Cell is IBindableCell bindable))
				return;			

			bindable.BindItem(args.Item, args.PositionInSection);
		}

		/// <summary>
		/// Creates the default section footer view using the view factory.
		/// </summary>
		/// <param name="category"></param>
		public Android.Views.View CreateSectionFooterView(string category)
		{
			// The category is ignored, so every section shares the same default footer layout.
			return (Android.Views.View)ViewFactory.CreateView("default", "footer");
		}

		/// <summary>
		/// Creates the default section header view using the view factory.
		/// </summary>
		/// <param name="category"></param>
		public Android.Views.View CreateSectionHeaderView(string category)
		{
			// The category is ignored, so every section shares the same default header layout.
			return (Android.Views.View)ViewFactory.CreateView("default", "header");
		}

		/// <summary>
		/// Creates the default virtual footer view using the view factory.
		/// </summary>
		public Android.Views.View CreateVirtualFooterView()
		{
			return (Android.Views.View)ViewFactory.CreateView("default", "virtualfooter");
		}

		/// <summary>
		/// Returns null so the cell factory is used.
		/// </summary>
		public Android.Views.View CreateTableFooterView()
		{
			return null;
		}

		/// <summary>
		/// Returns null so the cell factory is used.
		/// </summary>
		public Android.Views.View CreateTableHeaderView()
		{
			return null;
		}

		/// <summary>
		/// Empty implementation.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="category"></param>
		public void BindSectionFooterView(Android.Views.View view, string category)
		{
		}
		
		/// <summary>
		/// Empty implementation.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="category"></param>
		public void BindSectionHeaderView(Android.Views.View view, string category)
		{
		}

		/// <summary>
		/// Resolved on every access rather than cached, so each creation uses whichever factory is
		/// registered at that moment.
		/// </summary>
		IViewFactory ViewFactory => Service<IViewFactory>.GetInstance();
	}
}
