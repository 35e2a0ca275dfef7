// Stand-in for the Android platform (Mono.Android): text views and buttons. Setting Text (or
// TextFormatted) passes it through the input filters and raises TextChanged, as setText does;
// Append() is what a user's typing at the end does; OnEditorAction() is the keyboard's action key.
// A compound button's PerformClick() toggles it (a user's tap); setting Checked raises CheckedChange.
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        static readonly ISpanned EmptySpanned = new SpannableString(new Java.Lang.String(string.Empty));

        ICharSequence _text = new Java.Lang.String(string.Empty);
        IInputFilter[] _filters = new IInputFilter[0];
        int _selectionStart = -1;
        int _selectionEnd = -1;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public ICharSequence TextFormatted
        {
            get => _text;
            set => Replace(0, _text.Length(), value ?? new Java.Lang.String(string.Empty), false);
        }

        public string Text
        {
            get => _text.ToString();
            set => TextFormatted = new Java.Lang.String(value ?? string.Empty);
        }

        public string Hint { get; set; }

        public virtual InputTypes InputType { get; set; }

        public ImeAction ImeOptions { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        /// <summary>Whether the text is saved with the view's instance state.</summary>
        public virtual bool FreezesText { get; set; }

        public int SelectionStart => _selectionStart;

        public int SelectionEnd => _selectionEnd;

        public IInputFilter[] GetFilters() => (IInputFilter[])_filters.Clone();

        public void SetFilters(IInputFilter[] filters)
        {
            _filters = filters?.ToArray() ?? throw new IllegalArgumentException("filters");
        }

        /// <summary>What a user's typing at the end of the text does (the input filters apply).</summary>
        public void Append(string text) => Replace(_text.Length(), _text.Length(), new Java.Lang.String(text ?? string.Empty), true);

        /// <summary>What the keyboard's action key does: raises EditorAction with the action.</summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            // This only raises the event. Android's onEditorAction also moves focus for Next and
            // closes the keyboard for Done when no listener handles the action.
            EditorAction?.Invoke(this, new EditorActionEventArgs(actionCode));
        }

        protected void SetSelectionInternal(int start, int end)
        {
            var length = _text.Length();
            if (start < 0 || start > length || end < 0 || end > length)
                throw new IndexOutOfBoundsException("setSpan (" + start + " ... " + end + ") ends beyond length " + length);
            _selectionStart = start;
            _selectionEnd = end;
        }

        void Replace(int start, int end, ICharSequence source, bool typed)
        {
            var dest = _text is ISpanned spanned ? spanned : new SpannableString(_text);
            var current = typed ? dest : EmptySpanned;
            var (dstart, dend) = typed ? (start, end) : (0, 0);
            foreach (var filter in _filters)
                source = filter.FilterFormatted(source, 0, source.Length(), current, dstart, dend) ?? source;

            var before = end - start;
            var old = _text.ToString();
            var inserted = source.ToString();
            // Typed text is rebuilt as a plain string, so any spans already in the text are
            // dropped here, while Android's editable text keeps them.
            _text = typed
                ? new Java.Lang.String(old.Substring(0, start) + inserted + old.Substring(end))
                : source;
            if (typed)
                _selectionStart = _selectionEnd = start + inserted.Length;
            else if (_selectionStart >= 0)
                _selectionStart = _selectionEnd = 0;

            TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(_text.ToString()), typed ? start : 0, typed ? before : old.Length, inserted.Length));
        }

        /// <summary>
        /// Nothing is saved unless FreezesText is set. Android's TextView also saves the selection
        /// whenever one exists, even without FreezesText.
        /// </summary>
        protected override IParcelable OnSaveInstanceState()
            => FreezesText ? new SavedState((Text, _selectionStart, _selectionEnd)) : base.OnSaveInstanceState();

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is SavedState { Value: ValueTuple<string, int, int> saved })
            {
                Text = saved.Item1;
                if (saved.Item2 >= 0)
                    SetSelectionInternal(saved.Item2, saved.Item3);
            }
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId)
            {
                ActionId = actionId;
            }

            public ImeAction ActionId { get; }
        }
    }

    /// <summary>Editable text: focusable, keeps a cursor (at 0 after the text is set), saves its text.</summary>
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
            FocusableInTouchMode = true;
            InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
            SetSelectionInternal(0, 0);
        }

        public override bool FreezesText
        {
            get => true;
            set { }
        }

        public void SetSelection(int index) => SetSelectionInternal(index, index);

        public void SetSelection(int start, int stop) => SetSelectionInternal(start, stop);
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Focusable = true;
            Clickable = true;
        }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        internal event Action<CompoundButton, bool> CheckedChangedForGroup;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                CheckedChangedForGroup?.Invoke(this, value);
            }
        }

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>A user's tap: toggles the button, then calls the click listener.</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        /// <summary>
        /// This saves only the checked state and drops the text-view state. Android's
        /// CompoundButton wraps the superclass state as well.
        /// </summary>
        protected override IParcelable OnSaveInstanceState() => new SavedState(_checked);

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is SavedState { Value: bool saved })
                Checked = saved;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }
    }

    /// <summary>A tap checks it; only its group unchecks it.</summary>
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public override void Toggle()
        {
            if (!Checked)
                base.Toggle();
        }
    }

    /// <summary>Keeps at most one of its radio buttons checked. Checking one (by Check(id), a tap or
    /// Checked = true) unchecks the others and raises CheckedChange with its id; unchecking the
    /// checked one raises CheckedChange with -1. Radio buttons added without an id get one.</summary>
    public class RadioGroup : LinearLayout
    {
        static int s_nextId = 0x00100000;
        int _checkedId = NoId;
        bool _protect;

        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public int CheckedRadioButtonId => _checkedId;

        public void Check(int id)
        {
            if (id != NoId && id == _checkedId)
                return;
            if (_checkedId != NoId)
                SetCheckedStateForView(_checkedId, false);
            if (id != NoId)
                SetCheckedStateForView(id, true);
            SetCheckedId(id);
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (child is not RadioButton button)
                return;
            if (button.Id == NoId)
                button.Id = System.Threading.Interlocked.Increment(ref s_nextId);
            button.CheckedChangedForGroup += OnChildCheckedChanged;
            if (button.Checked)
            {
                _protect = true;
                if (_checkedId != NoId)
                    SetCheckedStateForView(_checkedId, false);
                _protect = false;
                SetCheckedId(button.Id);
            }
        }

        public override void OnViewRemoved(View child)
        {
            if (child is RadioButton button)
                button.CheckedChangedForGroup -= OnChildCheckedChanged;
            base.OnViewRemoved(child);
        }

        void OnChildCheckedChanged(CompoundButton button, bool isChecked)
        {
            if (_protect)
                return;
            if (isChecked)
            {
                _protect = true;
                if (_checkedId != NoId && _checkedId != button.Id)
                    SetCheckedStateForView(_checkedId, false);
                _protect = false;
                SetCheckedId(button.Id);
            }
            else if (button.Id == _checkedId)
            {
                SetCheckedId(NoId);
            }
        }

        void SetCheckedStateForView(int id, bool isChecked)
        {
            if (FindViewById(id) is RadioButton button)
            {
                var protect = _protect;
                _protect = true;
                button.Checked = isChecked;
                _protect = protect;
            }
        }

        void SetCheckedId(int id)
        {
            _checkedId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }
}
