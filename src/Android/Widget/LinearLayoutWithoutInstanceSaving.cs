/*
 * Turns off the layout's own state saving, yet if asked to save anyway, it detaches its children
 * into a field. A later restore dispatch re-adds those same view objects in their old order
 * instead of passing saved state down to them. Disposal detaches the children and clears the
 * field.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Android.Widget;

[Register("android.widget.LinearLayoutWithoutInstanceSaving")]
public class LinearLayoutWithoutInstanceSaving : LinearLayout
{
	[DynamicDependency(DynamicallyAccessedMemberTypes.All, typeof(LinearLayoutWithoutInstanceSaving))]
	static LinearLayoutWithoutInstanceSaving() { }
	public LinearLayoutWithoutInstanceSaving(Context context)
		: base(context)
	{
		SaveEnabled = false;
	}
	public LinearLayoutWithoutInstanceSaving(Context context, IAttributeSet attrs)
		: base(context, attrs)
	{
		SaveEnabled = false;
	}
	public LinearLayoutWithoutInstanceSaving(Context context, IAttributeSet attrs, int defStyle)
		: base(context, attrs, defStyle)
	{
		SaveEnabled = false;
	}
	View[] _childsBeforeSaveInstance;
	protected override IParcelable OnSaveInstanceState()
	{
		// The snapshot must come before RemoveAllViews, or it would capture no children.
		_childsBeforeSaveInstance = GetAllChilds();
		RemoveAllViews();
		return base.OnSaveInstanceState();
	}
	/// <summary>
	/// Left empty and without the base call, so any saved layout state is ignored.
	/// </summary>
	protected override void OnRestoreInstanceState(IParcelable state)
	{

	}
	View[] GetAllChilds()
	{
		List<View> views = [];
		for (int i = 0; i < ChildCount; i++)
		{
			views.Add(GetChildAt(i));
		}
		return [.. views];
	}
	protected override void DispatchRestoreInstanceState(SparseArray container)
	{
		if (_childsBeforeSaveInstance is not null)
		{
			for (int i = 0; i < _childsBeforeSaveInstance.Length; i++)
			{
				// Inserting at index i keeps the old order, so three saved children return at
				// positions 0, 1 and 2.
				AddView(_childsBeforeSaveInstance[i], i);
			}
		}

	}
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			RemoveAllViews();
			_childsBeforeSaveInstance = null;
		}
		base.Dispose(disposing);
	}
}
