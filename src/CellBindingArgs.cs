namespace SolmeTix
{
	/// <summary>
	/// Holds the arguments passed during a bind cell operation.
	/// </summary>
	public struct CellBindingArgs<T>
	{
		/// <summary>
		/// The item being bound.
		/// </summary>
		public T Item;

		/// <summary>
		/// The style being used for the cell.
		/// </summary>
		public string Style;

		/// <summary>
		/// The cell containing the item.
		/// </summary>
		public Android.Views.View Cell;

		/// <summary>
		/// Position of the item in the section.
		/// </summary>
		public ItemPositionEnum PositionInSection;

		/// <summary>
		/// Section category of the item.
		/// </summary>
		public string Category;

		/// <summary>
		/// Converts the untyped args to a typed copy; the cast throws if Item is not a T, and a
		/// null Item only works when T is a reference or nullable type.
		/// </summary>
		internal CellBindingArgs(CellBindingArgs source)
		{
			Item = (T)source.Item;
			Style = source.Style;
			Cell = source.Cell;
			PositionInSection = source.PositionInSection;
			Category = source.Category;
		}
	}
}
