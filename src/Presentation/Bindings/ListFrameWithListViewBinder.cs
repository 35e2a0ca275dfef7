/*
 * Binds an Android ListView to an IListFrame. Bind installs a ListFrameDataSourceAdapter,
 * subscribes to the frame's DataSource and SelectedItemsIndexes changes and to the data source's
 * collection changes, then registers itself as the frame's IScrollManager. Bursts of collection
 * changes are merged into one reload by a 100 ms main-timer action guarded by _refreshSheduled.
 * The checked rows of the ListView are kept in step with the frame's selection in both directions.
 * Positions move between view (virtual) and model (real) indexes through the adapter. Unbind
 * removes the handlers and disposes the adapter.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Widget;
using SolmeTix.Presentation.Managers;

namespace SolmeTix.Presentation.Bindings
{
	public class ListFrameWithListViewBinder : BindingController<ListView, IListFrame>, IScrollManager
	{
		/// <summary>
		/// A shared zero-length result for when the view has no checked-position map.
		/// </summary>
		private static readonly int[] _emptyArray = new int[0];

		#region private fields
		private INotifyCollectionChanged _lastDataSource;
		/// <summary>
		/// Set when a reload is queued and cleared by ReloadViewData. While it is set, further
		/// collection changes queue nothing, and selection syncs wait for the reload.
		/// </summary>
		private volatile bool _refreshSheduled = false;
		/// <summary>
		/// Records that a selection sync was requested, so that ReloadViewData runs it again after
		/// refreshing.
		/// </summary>
		private bool _updateItemsPosition = false;
		private ListFrameDataSourceAdapter _adapter;
		#endregion

		protected override void Bind()
		{
			View.ItemClick += OnListViewItemClick;
			// The adapter is installed before the selection sync below, so positions can be
			// converted to view indexes.
			View.Adapter = _adapter = new ListFrameDataSourceAdapter(Frame, View);

			SubscribeOnDataSourceCollectionChanged();
			Frame.PropertyChanged += OnFramePropertyChanged;
			UpdateSelectedItemPositions();
			Frame.ExtendBy<IScrollManager>(this);
		}

		protected override void Unbind()
		{
			if (_adapter != null)
			{
				_adapter.Dispose();
				_adapter = null;
			}

			View.Adapter = null;

			if (_lastDataSource != null)
			{
				_lastDataSource.CollectionChanged -= OnDataSourceCollectionChanged;
				_lastDataSource = null;
			}

			Frame.PropertyChanged -= OnFramePropertyChanged;

			View.ItemClick -= OnListViewItemClick;

			base.Unbind();
		}

		private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "DataSource")
			{
				OnDataSourceChanged();
			}
			if (args.PropertyName == "SelectedItemsIndexes")
			{
				UpdateSelectedItemPositions();
			}
		}

		private void SubscribeOnDataSourceCollectionChanged()
		{
			if (_lastDataSource != null)
			{
				_lastDataSource.CollectionChanged -= OnDataSourceCollectionChanged;
			}

			_lastDataSource = Frame.DataSource as INotifyCollectionChanged;

			if (_lastDataSource == null)
			{
				return;
			}

			_lastDataSource.CollectionChanged += OnDataSourceCollectionChanged;
		}

		private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			// Example: three changes within 100 ms lead to one scheduled reload. The first change
			// sets the flag and schedules the action, and the other two return here.
			if (_refreshSheduled)
			{
				return;
			}

			_refreshSheduled = true;

			Timer.Main.SheduleAction(() =>
			{
				// The flag is checked again because a DataSource change may already have reloaded
				// and cleared it.
				if (_refreshSheduled)
				{
					ReloadViewData();
				}
			}, 100);
		}

		private void OnDataSourceChanged()
		{
			// The new source is subscribed before reloading, so later changes on it are caught.
			SubscribeOnDataSourceCollectionChanged();
			ReloadViewData();
		}

		private void ReloadViewData()
		{
			// The flag is cleared first, so a pending timer action skips and new changes can
			// schedule again.
			_refreshSheduled = false;

			if (!IsBinded)
			{
				return;
			}

			var adapter = View.Adapter as ListFrameDataSourceAdapter;

			if (adapter == null)
			{
				return;
			}

			adapter.Refresh();
			adapter.NotifyDataSetChanged();

			if (_updateItemsPosition)
			{
				UpdateSelectedItemPositions();
			}
		}

		private void UpdateSelectedItemPositions()
		{
			// The flag is set before the early return, so the deferred sync still runs after the
			// pending reload.
			_updateItemsPosition = true;

			if (_refreshSheduled)
			{
				return;
			}

			var checkedPositions = ConvertCheckedPositions();
			var adapter = View.Adapter as ListFrameDataSourceAdapter;

			List<int> indexes = new List<int>();

			checkedPositions.Foreach(position =>
			{
				if (adapter != null)
				{
					position = adapter.ConvertRealToVirtualIndex(position);
				}

				indexes.Add(position);
			});

			// Rows that are checked now are unchecked first. Then exactly the frame's selection is
			// checked, so stale checks do not remain.
			indexes.ForEach(index => View.SetItemChecked(index, false));
			indexes.Clear();

			Frame.SelectedItemsIndexes.Foreach(position =>
			{
				if (adapter != null)
				{
					position = adapter.ConvertRealToVirtualIndex(position);
				}

				indexes.Add(position);
			});

			indexes.ForEach(index => View.SetItemChecked(index, true));

			_updateItemsPosition = false;
		}

		private void OnListViewItemClick(object sender, AdapterView.ItemClickEventArgs args)
		{
			var adapter = View.Adapter as ListFrameDataSourceAdapter;
			var position = args.Position;

			if (adapter != null)
			{
				position = adapter.ConvertVirtualToRealIndex(position);
			}

			var item = Frame.GetItemAtIndex(position);

			// The selection is read from the view's checked map and not worked out from the
			// clicked item.
			Frame.SelectedItemsIndexes = ConvertCheckedPositions();
			Frame.ItemClick(item);
		}

		/// <summary>
		/// Returns model indexes of the checked rows, leaving out rows the user unchecked, which the
		/// map keeps with false; empty when the view has no checked-position map.
		/// </summary>
		private int[] ConvertCheckedPositions()
		{
			var positions = View.CheckedItemPositions == null ? _emptyArray : new int[View.CheckedItemPositions.Size()];

			if (View.CheckedItemPositions != null)
			{
				var adapter = View.Adapter as ListFrameDataSourceAdapter;

				for (int x = 0; x < positions.Length; x++)
				{
					// Entries the map keeps as false become -1 and are dropped by the filter at
					// the end.
					if (!View.CheckedItemPositions.ValueAt(x))
					{
						positions[x] = -1;
						continue;
					}

					var checkedPosition = View.CheckedItemPositions.KeyAt(x);

					if (adapter != null)
					{
						checkedPosition = adapter.ConvertVirtualToRealIndex(checkedPosition);
					}

					positions[x] = checkedPosition;
				}
			}

			return positions.Where(position => position >= 0).ToArray();
		}

		protected override bool CanBind
		{
			get
			{
				// Binding happens only while the ListView has no adapter, so one view is not bound
				// twice.
				return View.Adapter == null;
			}
		}
	}
}
