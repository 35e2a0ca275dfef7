/*
 * Keeps an EditText and a text editor frame in two-way sync. Typed text flows into Frame.Text, and
 * focus changes set Frame.Active. Frame changes to text, display text, hint, active state and
 * maximum length flow back into the view. While active the view shows Frame.Text, otherwise
 * Frame.DisplayText. Bind attaches the view and frame handlers and pushes the initial state.
 * Unbind detaches them and removes length filters only if this binder took charge of them.
 */
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using System.Abstractions;
using System.Linq;
using static System.DelegateExtentionMethods;

namespace SolmeTix.Presentation.Bindings
{
    [RunsAfterTypes(typeof(TextFrameWithTextViewBinder))]
    public class TextEditorFrameWithEditTextBinder
        : BindingController<EditText, ITextEditorFrame>
    {
        /// <summary>
        /// Null until a positive MaxLength is first handled. True means the view had no length
        /// filter and this binder manages it; false means an existing filter is left alone for
        /// good.
        /// </summary>
        private bool? _manageLengthFilter;

        protected override void Bind()
        {
            // Subscribed before UpdateText, which removes and re-adds this handler around its own
            // writes; subscribing afterwards would attach it twice.
            View.TextChanged += OnViewTextChanged;
            InitialUpdateActiveState();
            UpdateText();
            UpdateHint();
            UpdateMaxLength();
            Frame.PropertyChanged += OnFramePropertyChanged;
            View.FocusChange += OnViewFocusChange;

            // Let the container of the view take focus in touch mode so that
            // the editor does not show as active without having the focus.
            var rootView = View.RootView as ViewGroup;
            // Only a root holding exactly one child gets that child made focusable in touch mode.
            if (rootView == null ||
                rootView.ChildCount > 1)
            {
                return;
            }
            var compositeView = rootView.GetChildAt(0) as ViewGroup;
            if (compositeView == null)
            {
                return;
            }
            compositeView.FocusableInTouchMode = true;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.TextChanged -= OnViewTextChanged;
            View.FocusChange -= OnViewFocusChange;
            // Strips every length filter on the view, but only when this binder owns filter
            // management.
            if (_manageLengthFilter == true)
            {
                View.SetFilters(View.GetFilters()
                             .Where(x => !(x is InputFilterLengthFilter))
                             .ToArray()
                    );
            }
            base.Unbind();
        }

        private void UpdateText()
        {
            if (View == null)
            {
                return;
            }
            if (Frame.Active)
            {
                var text = Frame.Text ?? string.Empty;
                // Writes only on a real difference, with the text handler detached so the write
                // does not echo back into Frame.Text.
                if ((View.Text ?? string.Empty) != text)
                {
                    View.TextChanged -= OnViewTextChanged;
                    View.Text = text;
                    View.TextChanged += OnViewTextChanged;
                }
            }
            else
            {
                var displayText = Frame.DisplayText ?? string.Empty;
                if ((View.Text ?? string.Empty) != displayText)
                {
                    View.TextChanged -= OnViewTextChanged;
                    View.Text = displayText;
                    View.TextChanged += OnViewTextChanged;
                }
            }
        }

        private void UpdateHint()
        {
            if (View == null)
            {
                return;
            }
            View.Hint = Frame.Hint ?? string.Empty;
        }

        private void UpdateMaxLength()
        {
            if (View == null)
            {
                return;
            }
            // False means the view came with its own length filter, which this binder never
            // touches.
            if (_manageLengthFilter == false)
            {
                return;
            }
            // With no positive limit and no decision yet, nothing changes and the decision waits
            // for a positive MaxLength.
            if (Frame.MaxLength <= 0 && _manageLengthFilter == null)
            {
                return;
            }
            var filters = View.GetFilters();
            if (_manageLengthFilter == null)
            {
                // Takes charge only if the view has no length filter yet; e.g. a maxLength already
                // set on the view makes this false, and every later call returns early.
                _manageLengthFilter = !View.GetFilters().Any(x => x is InputFilterLengthFilter);
                if (_manageLengthFilter == false)
                {
                    return;
                }
            }
            else
            {
                // Drops the filter added last time, so this binder keeps at most one; a new
                // MaxLength of 0 or less then leaves none.
                filters = filters
                        .Where(x => !(x is InputFilterLengthFilter))
                        .ToArray()
                        ;
            }
            if (Frame.MaxLength > 0)
            {
                filters = filters.AppendItem(new InputFilterLengthFilter(Frame.MaxLength)).ToArray();
            }
            View.SetFilters(filters);
        }

        private void UpdateFocus()
        {
            if (View == null)
            {
                return;
            }
            // When Active changed because focus changed, focus already matches and nothing is
            // requested.
            if (Frame.Active == View.IsFocused)
            {
                return;
            }
            if (Frame.Active)
            {
                View.RequestFocus();
            }
            else
            {
                View.ClearFocus();
            }
        }

        private void OnFramePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(Frame.Text))
            {
                UpdateText();
            }
            if (args.PropertyName == nameof(Frame.Hint))
            {
                UpdateHint();
            }
            if (args.PropertyName == nameof(Frame.Active))
            {
                UpdateText();
                UpdateFocus();
            }
            if (args.PropertyName == nameof(Frame.MaxLength))
            {
                UpdateMaxLength();
            }
            if (args.PropertyName == nameof(Frame.DisplayText))
            {
                UpdateText();
            }
        }

        /// <summary>
        /// Only pulls focus toward an active frame; a focused view whose frame is inactive is left
        /// focused.
        /// </summary>
        private void InitialUpdateActiveState()
        {
            if (Frame.Active == View.IsFocused)
            {
                return;
            }
            if (Frame.Active)
            {
                if (!View.IsFocused)
                {
                    View.RequestFocus();
                }
                else
                {
                    Frame.Active = true;
                }
            }
        }

        private void OnViewTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            // A null text reaches the frame as null, not as an empty string.
            if (e.Text == null)
            {
                Frame.Text = null;
                return;
            }
            Frame.Text = e.Text.ToString();
        }

        private void OnViewFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // The selection is read before Frame.Active changes, because that change can swap
            // View.Text between Text and DisplayText through UpdateText.
            var start = View.SelectionStart;
            var end = View.SelectionEnd;
            Frame.Active = e.HasFocus;
            if (e.HasFocus ||
                !string.IsNullOrEmpty(Frame.Text))
            {
                var text = View.Text ?? string.Empty;
                // Both ends are clamped to the new length; e.g. end 12 on text of length 5 puts
                // the end at 5.
                start = Math.Min(start, text.Length);
                end = Math.Min(end, text.Length);
                View.SetSelection(start, end);
            }
        }
    }
}
