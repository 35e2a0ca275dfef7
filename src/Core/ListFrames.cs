using System.Collections;

namespace SolmeTix
{
    /// <summary>
    /// Where a cell sits in its section: alone, first, in the middle or last.
    /// </summary>
    public enum ItemPositionEnum
    {
        Middle,
        Single,
        First,
        Last,
    }

    public interface IDataSourceProvider
    {
        IEnumerable DataSource { get; }
    }

    public interface ISelectableItemsFrame
    {
        int[] SelectedItemsIndexes { get; set; }
    }

    public interface ISelectableDataSourceProvider : IDataSourceProvider, ISelectableItemsFrame
    {
    }

    public interface IListFrame : IFrame, ISelectableDataSourceProvider
    {
        int ItemsCount { get; }
        object GetItemAtIndex(int index);
        int IndexOf(object item);

        /// <summary>
        /// Items of one category form a section; null means no section.
        /// </summary>
        string GetItemCategory(object item);

        long GetItemId(object item);

        /// <summary>
        /// The cell style of the item; null for the default cell.
        /// </summary>
        string GetItemType(object item);

        void ItemClick(object item);
        void ItemLongClick(object item);
    }

    /// <summary>
    /// A list of items, sorted into sections by CategorySelector and given cell styles by
    /// TypeSelector.
    /// </summary>
    public class ListFrame<T> : Frame, IListFrame where T : class
    {
        IEnumerable<T> _dataSource;
        int[] _selectedItemsIndexes = Array.Empty<int>();

        public ListFrame(IEnumerable<T> dataSource = null)
        {
            _dataSource = dataSource ?? Array.Empty<T>();
        }

        public event Action<T> ItemClicked;

        public event Action<T> ItemLongClicked;

        public IEnumerable<T> DataSource
        {
            get => _dataSource;
            set => Set(ref _dataSource, value ?? Array.Empty<T>());
        }

        IEnumerable IDataSourceProvider.DataSource => DataSource;

        public Func<T, string> CategorySelector { get; set; }

        public Func<T, string> TypeSelector { get; set; }

        public int[] SelectedItemsIndexes
        {
            get => _selectedItemsIndexes;
            set => Set(ref _selectedItemsIndexes, value ?? Array.Empty<int>());
        }

        public int ItemsCount => DataSource.Count();

        public object GetItemAtIndex(int index) => DataSource.ElementAt(index);

        public int IndexOf(object item)
        {
            var index = 0;
            foreach (var current in DataSource)
            {
                if (Equals(current, item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        public string GetItemCategory(object item) => CategorySelector?.Invoke((T)item);

        public long GetItemId(object item) => IndexOf(item);

        public string GetItemType(object item) => TypeSelector?.Invoke((T)item);

        public void ItemClick(object item) => ItemClicked?.Invoke((T)item);

        public void ItemLongClick(object item) => ItemLongClicked?.Invoke((T)item);
    }

    /// <summary>
    /// Added to a list frame with ExtendBy: while Enabled, showing the list's end asks for the
    /// next page.
    /// </summary>
    public class VirtuallyScrollableFrame : Frame
    {
        readonly Func<Task<bool>> _loadNextPage;
        bool _enabled;

        /// <param name="loadNextPage">Loads the next page; true when it brought new rows.</param>
        public VirtuallyScrollableFrame(Func<Task<bool>> loadNextPage)
        {
            _loadNextPage = loadNextPage;
        }

        /// <summary>
        /// Raised on the main thread once a requested page is loaded.
        /// </summary>
        public event Action<bool> NextPageLoaded;

        public bool Enabled
        {
            get => _enabled;
            set => Set(ref _enabled, value);
        }

        public async void RequestNextPage()
        {
            var hasNewRows = await _loadNextPage();
            Service<IMainThreadDispatcher>.GetInstance().BeginInvoke(() => NextPageLoaded?.Invoke(hasNewRows));
        }
    }

    public enum RefreshResultEnum
    {
        Success,
        Failure,
    }

    public class RefreshableFrame : Frame
    {
        readonly Func<Task<RefreshResultEnum>> _refresh;

        public RefreshableFrame(Func<Task<RefreshResultEnum>> refresh)
        {
            _refresh = refresh;
        }

        /// <summary>
        /// Raised on the main thread when a refresh ends.
        /// </summary>
        public event Action<RefreshResultEnum> OnRefreshed;

        public async void StartRefresh()
        {
            var result = await _refresh();
            Service<IMainThreadDispatcher>.GetInstance().BeginInvoke(() => OnRefreshed?.Invoke(result));
        }
    }

    public enum ScrollPosition
    {
        Top,
        AtTop,
        CenteredVertically,
        Bottom,
    }

    /// <summary>
    /// Scrolls the view a list frame is bound to; the binder adds it to the frame.
    /// </summary>
    public interface IScrollManager
    {
        void ScrollToItem(object item, ScrollPosition position, bool animated);
        void ScrollToItem(int index, ScrollPosition position, bool animated);
        bool IsItemVisible(object item);
        bool IsScrolledToEnd();
        bool IsScrolledToStart();
        object[] GetVisibleItems();
        void ScrollToOffsetAnimated(int offset, float duration);
        float ScrollOffset { get; set; }
        float MaxScrollOffset { get; }
    }

    public interface ISelectorOption
    {
        string DisplayText { get; }
    }

    public interface ISelectorFrame : IFrame
    {
        /// <summary>
        /// -1 while nothing is selected.
        /// </summary>
        int SelectedItemIndex { get; set; }

        IEnumerable<ISelectorOption> Items { get; }

        /// <summary>
        /// The selected option's text.
        /// </summary>
        string DisplayText { get; }
    }

    public class SelectorFrame<T> : Frame, ISelectorFrame where T : class
    {
        readonly ISelectorOption[] _items;
        int _selectedItemIndex = -1;

        /// <param name="displayText">The text of a value; ToString() by default.</param>
        public SelectorFrame(IEnumerable<T> values, Func<T, string> displayText = null)
        {
            displayText ??= value => value?.ToString();
            _items = values.Select(x => (ISelectorOption)new Option(x, displayText(x))).ToArray();
        }

        public IEnumerable<ISelectorOption> Items => _items;

        public int SelectedItemIndex
        {
            get => _selectedItemIndex;
            set
            {
                if (Set(ref _selectedItemIndex, value))
                {
                    OnPropertyChanged(nameof(DisplayText));
                }
            }
        }

        public T SelectedItem => _selectedItemIndex >= 0 && _selectedItemIndex < _items.Length ? ((Option)_items[_selectedItemIndex]).Value : null;

        public string DisplayText => _selectedItemIndex >= 0 && _selectedItemIndex < _items.Length ? _items[_selectedItemIndex].DisplayText : string.Empty;

        class Option : ISelectorOption
        {
            public Option(T value, string displayText)
            {
                Value = value;
                DisplayText = displayText;
            }

            public T Value { get; }

            public string DisplayText { get; }
        }
    }

    public interface IRadioGroupFrame : IFrame
    {
        /// <summary>
        /// The position of the checked button among the group's children; -1 for none.
        /// </summary>
        int SelectedItemIndex { get; set; }
    }

    public class RadioGroupFrame : Frame, IRadioGroupFrame
    {
        int _selectedItemIndex = -1;

        public int SelectedItemIndex
        {
            get => _selectedItemIndex;
            set => Set(ref _selectedItemIndex, value);
        }
    }
}
