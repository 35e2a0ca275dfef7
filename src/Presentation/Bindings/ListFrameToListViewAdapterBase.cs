/*
 * A generic abstract base that implements IListFrameToListViewAdapter by sending every interface
 * call to a protected virtual hook. By default each hook hands the call to a
 * DefaultListFrameToListViewAdapter created in the constructor. A subclass overrides only the
 * hooks it needs and keeps the default behaviour for the rest. Cell binding converts the untyped
 * CellBindingArgs into CellBindingArgs<T> on the way in, and back again on the default path.
 */
using Android.Views;

namespace SolmeTix.Presentation.Bindings
{
	public abstract class ListFrameToListViewAdapterBase<T> : IListFrameToListViewAdapter
	{
		/// <summary>
		/// Created once per instance in the constructor; it supplies the behaviour of every hook a
		/// subclass leaves alone.
		/// </summary>
		private readonly IListFrameToListViewAdapter _defaultAdapter;

		public ListFrameToListViewAdapterBase()
		{
			_defaultAdapter = new DefaultListFrameToListViewAdapter();
		}

		protected virtual View CreateCellView(string cellStyle)
		{
			return _defaultAdapter.CreateCellView(cellStyle);
		}

		/// <summary>
		/// The default path copies Item, PositionInSection, Cell and Category from the typed args
		/// into a new untyped object, so the default adapter sees the same cell data.
		/// </summary>
		protected virtual void BindCellView(CellBindingArgs<T> args)
		{
			_defaultAdapter.BindCellView(new CellBindingArgs
			{
				Item = args.Item,
				PositionInSection = args.PositionInSection,
				Cell = args.Cell,
				Category = args.Category
			});
		}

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

		protected virtual View CreateSectionFooterView(string category)
		{
			return _defaultAdapter.CreateSectionFooterView(category);
		}

		protected virtual View CreateSectionHeaderView(string category)
		{
			return _defaultAdapter.CreateSectionHeaderView(category);
		}

		protected virtual void BindSectionFooterView(View view, string category)
		{
			_defaultAdapter.BindSectionFooterView(view, category);
		}

		protected virtual void BindSectionHeaderView(View view, string category)
		{
			_defaultAdapter.BindSectionHeaderView(view, category);
		}

		/// <summary>
		/// The explicit implementations keep interface members off the subclass surface and route
		/// each call through the virtual hook, so overrides take effect.
		/// </summary>
		View IListFrameToListViewAdapter.CreateCellView(string cellStyle)
		{
			return CreateCellView(cellStyle);
		}

		void IListFrameToListViewAdapter.BindCellView(CellBindingArgs args)
		{
			// A new typed wrapper is built from the untyped args on every bind call.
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

		View IListFrameToListViewAdapter.CreateSectionFooterView(string category)
		{
			return CreateSectionFooterView(category);
		}

		View IListFrameToListViewAdapter.CreateSectionHeaderView(string category)
		{
			return CreateSectionHeaderView(category);
		}

		void IListFrameToListViewAdapter.BindSectionFooterView(View view, string category)
		{
			BindSectionFooterView(view, category);
		}

		void IListFrameToListViewAdapter.BindSectionHeaderView(View view, string category)
		{
			BindSectionHeaderView(view, category);
		}
	}
}
