/*
 * Defines frames for text, editable text, date-time values, commands, buttons, check boxes,
 * progress bars and HTML text, with the interfaces views bind to. The interfaces expose mostly
 * read-only members, and the classes add setters that store through the base Frame's Set. Where a
 * computed property such as DisplayText depends on a stored one, the setter raises an extra change
 * notice when Set returns true. TextEditorFrame and ButtonFrame both extend TextFrame and take
 * Text and DisplayText from it; editor actions reach handlers only through the
 * EditorActionRequested event.
 */
using System.Globalization;

namespace SolmeTix
{
    public interface ITextFrame : IFrame
    {
        string Text { get; }
        string DisplayText { get; }
    }

    public enum EditorRequestType
    {
        Default,
        Done,
        Go,
        Next,
        Search,
        Send,
    }

    /// <summary>
    /// Default keeps the view's own input type.
    /// </summary>
    public enum InputType
    {
        Default,
        Text,
        Num,
        Telephone,
        Email,
        Password,
    }

    public interface IEditorFrame : IFrame
    {
        string DisplayHint { get; }
        bool Active { get; set; }
        EditorRequestType ReturnKeyType { get; }
        void RequestEditorAction(EditorRequestType type);
    }

    public interface ITextEditorFrame : ITextFrame, IEditorFrame
    {
        /// <summary>
        /// Redeclares Text with a setter, hiding ITextFrame's read-only Text; TextEditorFrame
        /// satisfies both with the single Text property it inherits from TextFrame.
        /// </summary>
        new string Text { get; set; }
        int MaxLength { get; }
        InputType InputType { get; }
    }

    public interface IDateTimeFrame : ITextFrame
    {
        DateTime? Value { get; set; }

        /// <summary>
        /// The step of the time picker's minutes; 0 for plain minutes.
        /// </summary>
        int MinutesInterval { get; }
    }

    public interface ICommandFrame : IFrame
    {
        void Execute();
    }

    public interface IButtonFrame : ITextFrame, ICommandFrame
    {
        new string Text { get; set; }
    }

    public interface ICheckBoxFrame : IFrame
    {
        bool? Checked { get; set; }
        string Text { get; }
    }

    public interface IProgressBarFrame : IFrame
    {
        int Value { get; set; }
        int MaxValue { get; }
    }

    /// <summary>
    /// Shows its text as it is.
    /// </summary>
    public class TextFrame : Frame, ITextFrame
    {
        string _text;

        /// <summary>
        /// Passing no text leaves Text and DisplayText null, whereas DateTimeFrame gives an empty
        /// string when it has no value.
        /// </summary>
        public TextFrame(string text = null)
        {
            _text = text;
        }

        public string Text
        {
            get => _text;
            set
            {
                // DisplayText is computed from Text, so it raises no change of its own; its notice
                // is raised here, and only when Set returns true.
                if (Set(ref _text, value))
                {
                    OnPropertyChanged(nameof(DisplayText));
                }
            }
        }

        public string DisplayText => Text;
    }

    public class TextEditorFrame : TextFrame, ITextEditorFrame
    {
        string _displayHint;
        bool _active;
        int _maxLength;
        EditorRequestType _returnKeyType;
        InputType _inputType;

        public TextEditorFrame(string text = null) : base(text)
        {
        }

        /// <summary>
        /// Raised when the keyboard's action key asks for the frame's return key action.
        /// </summary>
        public event Action<EditorRequestType> EditorActionRequested;

        public string DisplayHint
        {
            get => _displayHint;
            set => Set(ref _displayHint, value);
        }

        public bool Active
        {
            get => _active;
            set => Set(ref _active, value);
        }

        /// <summary>
        /// 0 means no limit.
        /// </summary>
        public int MaxLength
        {
            get => _maxLength;
            set => Set(ref _maxLength, value);
        }

        public EditorRequestType ReturnKeyType
        {
            get => _returnKeyType;
            set => Set(ref _returnKeyType, value);
        }

        public InputType InputType
        {
            get => _inputType;
            set => Set(ref _inputType, value);
        }

        /// <summary>
        /// Raises the event with the type passed in, which need not equal ReturnKeyType; with no
        /// subscriber the request is dropped.
        /// </summary>
        public void RequestEditorAction(EditorRequestType type)
        {
            EditorActionRequested?.Invoke(type);
        }
    }

    /// <summary>
    /// Shows its value as "yyyy-MM-dd HH:mm", or nothing while it has none.
    /// </summary>
    public class DateTimeFrame : Frame, IDateTimeFrame
    {
        DateTime? _value;

        /// <summary>
        /// MinutesInterval is fixed here, as it has no setter; the default 0 means plain minutes.
        /// </summary>
        public DateTimeFrame(DateTime? value = null, int minutesInterval = 0)
        {
            _value = value;
            MinutesInterval = minutesInterval;
        }

        public DateTime? Value
        {
            get => _value;
            set
            {
                // Text and DisplayText both derive from Value, so each gets its own change notice
                // when Set returns true.
                if (Set(ref _value, value))
                {
                    OnPropertyChanged(nameof(Text));
                    OnPropertyChanged(nameof(DisplayText));
                }
            }
        }

        public int MinutesInterval { get; }

        public string Text => DisplayText;

        /// <summary>
        /// The invariant culture keeps the digits and separators the same on every device, and HH
        /// is a 24-hour clock, so a quarter past three in the afternoon shows its time as 15:15.
        /// </summary>
        public string DisplayText => Value?.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) ?? string.Empty;
    }

    public class CommandFrame : Frame, ICommandFrame
    {
        readonly Action _execute;

        public CommandFrame(Action execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Each call runs the action given at construction, synchronously on the caller's thread;
        /// this frame has no text, which is what ButtonFrame adds.
        /// </summary>
        public void Execute() => _execute();
    }

    /// <summary>
    /// A text frame that can be executed.
    /// </summary>
    public class ButtonFrame : TextFrame, IButtonFrame
    {
        /// <summary>
        /// ButtonFrame gets its settable Text from TextFrame, which also meets IButtonFrame's
        /// redeclared Text.
        /// </summary>
        readonly Action _execute;

        public ButtonFrame(string text, Action execute) : base(text)
        {
            _execute = execute;
        }

        public void Execute() => _execute();
    }

    public class CheckBoxFrame : Frame, ICheckBoxFrame
    {
        /// <summary>
        /// Checked is three-valued, and the constructor's defaults leave it null rather than false.
        /// </summary>
        bool? _checked;
        string _text;

        public CheckBoxFrame(string text = null, bool? isChecked = null)
        {
            _text = text;
            _checked = isChecked;
        }

        public bool? Checked
        {
            get => _checked;
            set => Set(ref _checked, value);
        }

        public string Text
        {
            get => _text;
            set => Set(ref _text, value);
        }
    }

    public class ProgressBarFrame : Frame, IProgressBarFrame
    {
        int _value;
        int _maxValue;

        /// <summary>
        /// Both values are stored as given, with no check of one against the other; the defaults
        /// describe an empty bar out of 100.
        /// </summary>
        public ProgressBarFrame(int value = 0, int maxValue = 100)
        {
            _value = value;
            _maxValue = maxValue;
        }

        public int Value
        {
            get => _value;
            set => Set(ref _value, value);
        }

        /// <summary>
        /// The interface only reads MaxValue; this setter lets the owner change the range after
        /// construction.
        /// </summary>
        public int MaxValue
        {
            get => _maxValue;
            set => Set(ref _maxValue, value);
        }
    }

    /// <summary>
    /// Text written as HTML; views show it formatted, with its links.
    /// </summary>
    public class HtmlFormatedTextFrame : Frame
    {
        /// <summary>
        /// Implements no text interface, only Frame, though its Text and DisplayText work like
        /// TextFrame's.
        /// </summary>
        string _text;

        public HtmlFormatedTextFrame(string text = null)
        {
            _text = text;
        }

        public string Text
        {
            get => _text;
            set
            {
                if (Set(ref _text, value))
                {
                    OnPropertyChanged(nameof(DisplayText));
                }
            }
        }

        public string DisplayText => Text;
    }
}
