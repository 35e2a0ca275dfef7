using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolmeTix
{
    /// <summary>
    /// Main: visible and enabled; Disabled: visible, not enabled; Hidden: not visible.
    /// </summary>
    public enum FrameState
    {
        Main,
        Disabled,
        Hidden,
    }

    /// <summary>
    /// A view model that reports its changes and carries extensions, found by the type they were
    /// added under.
    /// </summary>
    public interface IFrame : INotifyPropertyChanged
    {
        FrameState State { get; }

        bool Selected { get; }

        bool IsVisible();

        /// <summary>
        /// True while the frame is in the given state, its main state by default.
        /// </summary>
        bool IsEnabled(FrameState state = FrameState.Main);

        /// <summary>
        /// The extension added under T, else the frame itself when it is a T, else null.
        /// </summary>
        T As<T>() where T : class;

        void ExtendBy<T>(T extension) where T : class;

        void Inject<T>(FrameExtention<T> extension) where T : class;

        event Action ExtentionsChanged;
    }

    /// <summary>
    /// An extension that hands the frame the instance to keep under T.
    /// </summary>
    public abstract class FrameExtention<T> where T : class
    {
        public abstract T Instance { get; }
    }

    /// <summary>
    /// Lets the application show a frame's visibility on a view its own way.
    /// </summary>
    public interface IManualControlledVisibility
    {
        void ApplyVisualState(object view, bool visible);
    }

    /// <summary>
    /// The plain frame; the other frames build on it.
    /// </summary>
    public class Frame : IFrame
    {
        readonly Dictionary<Type, object> _extentions = new Dictionary<Type, object>();
        FrameState _state;
        bool _selected;

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action ExtentionsChanged;

        public FrameState State
        {
            get => _state;
            set => Set(ref _state, value);
        }

        public bool Selected
        {
            get => _selected;
            set => Set(ref _selected, value);
        }

        public bool IsVisible() => State != FrameState.Hidden;

        public bool IsEnabled(FrameState state = FrameState.Main) => State == state;

        public T As<T>() where T : class
        {
            lock (_extentions)
            {
                if (_extentions.TryGetValue(typeof(T), out var extention))
                {
                    return (T)extention;
                }
            }
            return this as T;
        }

        public void ExtendBy<T>(T extension) where T : class
        {
            lock (_extentions)
            {
                _extentions[typeof(T)] = extension;
            }
            ExtentionsChanged?.Invoke();
        }

        public void Inject<T>(FrameExtention<T> extension) where T : class
        {
            ExtendBy(extension.Instance);
        }

        /// <summary>
        /// Stores the value and reports the property when it changed.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class FrameExtentionMethods
    {
        public static VirtuallyScrollableFrame AsVirtuallyScrollable(this IFrame frame) => frame.As<VirtuallyScrollableFrame>();
    }
}
