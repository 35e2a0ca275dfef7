/*
 * Keeps an EditText and a text editor frame in two-way sync. Typing writes Frame.Text, while frame
 * property changes push text, hint, maximum length, IME action and input type into the view. Bind
 * saves the view's original input type before applying frame values and hooking events, and Unbind
 * detaches the same handlers. While the frame is active the view shows the editable Text and tries
 * to keep the caret; otherwise it shows DisplayText. The binder adds its own length filter only if
 * the view had none, and removes length filters on Unbind only in that case.
 */
using Android.Text;
using Android.Util;
using Android.Widget;
using System;
using System.ComponentModel;
using System.Linq;

namespace SolmeTix
{
    [RunsAfterTypes(typeof(TextFrameWithTextViewBinder))]
    public class TextEditorFrameWithEditTextBinder : BindingController<EditText, ITextEditorFrame>
    {
        /// <summary>
        /// Null means ownership of the length filter is not decided yet. True means this binder
        /// manages InputFilterLengthFilter. False means the view already had one, and the binder
        /// leaves the filters alone from then on.
        /// </summary>
        private bool? _manageLengthFilter = null;
        /// <summary>
        /// The input type captured in Bind is restored by UpdateInputType for any frame InputType
        /// that has no case in its switch.
        /// </summary>
        private Android.Text.InputTypes _defaultInputType;

        protected override void Bind()
        {
            // This must be read before UpdateInputType overwrites View.InputType.
            _defaultInputType = View.InputType;
            View.TextChanged += OnViewTextChanged;

            UpdateText();
            UpdateHint();
            UpdateMaxLength();
            UpdateReturnKey();
            UpdateInputType();

            Frame.PropertyChanged += OnFramePropertyChanged;
            View.FocusChange += OnViewFocusChange;
            View.EditorAction += OnEditorAction;
        }

        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Every editor action is forwarded as the frame's configured ReturnKeyType, and the
            // action id reported by the IME is ignored.
            Frame.RequestEditorAction(Frame.ReturnKeyType);
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.EditorAction -= OnEditorAction;
            View.TextChanged -= OnViewTextChanged;
            View.FocusChange -= OnViewFocusChange;
            // When the binder owns length filtering, every length filter is stripped, which
            // returns the view to having none, as it did at Bind.
            if (_manageLengthFilter == true)
                View.SetFilters(View.GetFilters().Where(x => !(x is InputFilterLengthFilter)).ToArray());

            base.Unbind();
        }

        private void UpdateReturnKey()
        {
            // A ReturnKeyType with no case here leaves ImeOptions as it was.
            switch (Frame.ReturnKeyType)
            {
                case EditorRequestType.Default:
                    View.ImeOptions = Android.Views.InputMethods.ImeAction.Unspecified;
                    break;
                case EditorRequestType.Done:
                    View.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
                    break;
                case EditorRequestType.Go:
                    View.ImeOptions = Android.Views.InputMethods.ImeAction.Go;
                    break;
                case EditorRequestType.Next:
                    View.ImeOptions = Android.Views.InputMethods.ImeAction.Next;
                    break;
                case EditorRequestType.Search:
                    View.ImeOptions = Android.Views.InputMethods.ImeAction.Search;
                    break;
                case EditorRequestType.Send:
                    View.ImeOptions = Android.Views.InputMethods.ImeAction.Send;
                    break;
            }
        }

        private void UpdateInputType()
        {
            switch (Frame.InputType)
            {
                case InputType.Text:
                    View.InputType = Android.Text.InputTypes.ClassText;
                    break;
                case InputType.Num:
                    // The decimal flag lets fractional values such as 3.5 be typed.
                    View.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;
                    break;
                case InputType.Telephone:
                    View.InputType = Android.Text.InputTypes.ClassPhone;
                    break;
                case InputType.Email:
                    View.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationEmailAddress;
                    break;
                case InputType.Password:
                    View.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                    break;
                default:
                    View.InputType = _defaultInputType;
                    break;
            }
        }

        private void UpdateText()
        {
            if (View == null) return;

            if (Frame.Active == true)
            {
                int selectionStart = View.SelectionStart;
                int selectionEnd = View.SelectionEnd;
                // A collapsed caret at the end counts as following the end. For example, 5..5 on 5
                // characters becomes 8..8 after the text is replaced by 8 characters.
                bool selectionReset = selectionEnd == selectionStart && selectionStart == View.Text.Length;

                string text = Frame.Text ?? string.Empty;
                if ((View.Text ?? string.Empty) != text)
                {
                    // The handler is detached so that this programmatic write does not echo back
                    // into Frame.Text through OnViewTextChanged.
                    View.TextChanged -= OnViewTextChanged;
                    View.Text = text;
                    if (selectionReset == true)
                    {
                        selectionStart = View.Text.Length;
                        selectionEnd = View.Text.Length;
                    }
                    // Kept positions are clamped to the new length. For example, a selection of
                    // 4..7 becomes 4..5 when the new text has 5 characters.
                    if (selectionEnd > View.Text.Length) selectionEnd = View.Text.Length;
                    if (selectionStart > View.Text.Length) selectionStart = View.Text.Length;
                    View.SetSelection(selectionStart, selectionEnd);
                    View.TextChanged += OnViewTextChanged;
                }
            }
            else
            {
                string text = Frame.DisplayText ?? string.Empty;
                if ((View.Text ?? string.Empty) != text)
                {
                    View.TextChanged -= OnViewTextChanged;
                    View.Text = text;
                    View.TextChanged += OnViewTextChanged;
                }
            }
        }

        private void UpdateHint()
        {
            if (View == null) return;
            View.Hint = Frame.DisplayHint ?? string.Empty;
        }

        private void UpdateMaxLength()
        {
            if (View == null) return;
            // Once a length filter that was already on the view has been seen, this binder never
            // edits the filters.
            if (_manageLengthFilter == false) return;

            // Until the frame first asks for a positive limit, the ownership decision is put off
            // and nothing is changed.
            if (Frame.MaxLength <= 0 && _manageLengthFilter == null) return;

            Android.Text.IInputFilter[] filters = View.GetFilters();
            if (_manageLengthFilter == null)
            {
                _manageLengthFilter = !View.GetFilters().Any(x => x is InputFilterLengthFilter);
                if (_manageLengthFilter.Value == false) return;
            }
            else
            {
                // The binder's previous filter is dropped before any new one is appended, so at
                // most one managed length filter exists.
                filters = filters.Where(x => !(x is InputFilterLengthFilter)).ToArray();
            }

            // A MaxLength of 0 or less removes the limit after the old filter is dropped.
            if (Frame.MaxLength > 0)
            {
                filters = filters.AppendItem(new InputFilterLengthFilter(Frame.MaxLength)).ToArray();
            }

            View.SetFilters(filters);
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Active and DisplayText both lead to UpdateText, because either one can change which
            // string the view should show.
            if (args.PropertyName == nameof(IEditorFrame.DisplayHint))
            {
                UpdateHint();
            }
            else if (args.PropertyName == nameof(IEditorFrame.Active))
            {
                UpdateText();
            }
            else if (args.PropertyName == nameof(ITextEditorFrame.MaxLength))
            {
                UpdateMaxLength();
            }
            else if (args.PropertyName == nameof(ITextFrame.DisplayText))
            {
                UpdateText();
            }
            else if (args.PropertyName == nameof(IEditorFrame.ReturnKeyType))
            {
                UpdateReturnKey();
            }
            else if (args.PropertyName == nameof(ITextEditorFrame.InputType))
            {
                UpdateInputType();
            }
        }

        private void OnViewTextChanged(object sender, TextChangedEventArgs e)
        {
            // A null e.Text is stored as a null Frame.Text, not as an empty string.
            if (e.Text == null) Frame.Text = null;
            else Frame.Text = e.Text.ToString();
        }

        private void OnViewFocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            // Active is set first. If the frame raises PropertyChanged for it, UpdateText swaps
            // between Text and DisplayText before the selection below is read.
            Frame.Active = e.HasFocus;

            int selectionStart = View.SelectionStart;
            int selectionEnd = View.SelectionEnd;
            // The selection is clamped to the current text length and set again only if it
            // changed. For example, 6..6 against 4 characters becomes 4..4.
            if (e.HasFocus == true || string.IsNullOrEmpty(Frame.Text) == false)
            {
                string text = View.Text ?? string.Empty;
                selectionStart = Math.Min(selectionStart, text.Length);
                selectionEnd = Math.Min(selectionEnd, text.Length);

                if (View.SelectionStart != selectionStart || View.SelectionEnd != selectionEnd)
                {
                    View.SetSelection(selectionStart, selectionEnd);
                }
            }
        }
    }
}
