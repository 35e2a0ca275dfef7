/*
 * Keeps a text editor frame in step with the SearchView held as a menu item's action view: typed
 * query text goes into Frame.Text, focus into Frame.Active, and submit into the frame's editor
 * action. Changes to the frame's DisplayText, Active or DisplayHint are written back into the
 * search view. Binding only proceeds when the action view is a SearchView; Bind attaches the
 * handlers and pushes the current text and hint, and Unbind detaches them before calling the base.
 */
using System;
using System.ComponentModel;
using SolmeTix.Presentation.Bindings;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Android.Text;
using Android.Widget;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Content;
using Android.Annotation;
using Math = System.Math;
using TextView = Android.Widget.TextView;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace SolmeTix.Presentation.Bindings
{
    public class TextEditorFrameWithMenuItemBinder : BindingController<IMenuItem, global::SolmeTix.ITextEditorFrame>
    {
        protected override bool CanBind => View.ActionView != null && View.ActionView is SearchView;
        /// <summary>
        /// Re-reads and casts the action view on every access rather than caching it.
        /// </summary>
        SearchView _searchView => View.ActionView as SearchView;
        protected override void Bind()
        {
            _searchView.QueryTextChange += _searchView_QueryTextChange;
            _searchView.QueryHint = Frame.DisplayHint;
            UpdateText();
            UpdateHint();
            Frame.PropertyChanged += OnFramePropertyChanged;
            _searchView.FocusChange += OnViewFocusChange;
            _searchView.QueryTextSubmit += _searchView_QueryTextSubmit;
        }
        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            Frame.PropertyChanged -= OnFramePropertyChanged;
            _searchView.FocusChange -= OnViewFocusChange;
            _searchView.QueryTextSubmit -= _searchView_QueryTextSubmit;
            _searchView.QueryTextChange -= _searchView_QueryTextChange;
            base.Unbind();
        }

        void _searchView_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            // A null query becomes a null Frame.Text, not an empty string.
            if (e.NewText == null)
                Frame.Text = null;
            else
                Frame.Text = e.NewText;
        }
        void _searchView_QueryTextSubmit(object sender, SearchView.QueryTextSubmitEventArgs e)
        {
            // Submitting triggers the frame's editor action with its own return key type; the text
            // itself has already reached the frame through change events.
            Frame.RequestEditorAction(Frame.ReturnKeyType);
        }
        void UpdateText()
        {
            if (View == null)
                return;
            var displayText = Frame.DisplayText ?? string.Empty;
            var viewQuery = _searchView.Query ?? string.Empty;
            // Null and empty both compare as empty, so a null DisplayText against an empty query
            // causes no SetQuery call; passing false sets the text without submitting it.
            if (viewQuery != displayText)
            {
                _searchView.QueryTextChange -= _searchView_QueryTextChange; // prevent notificaiton loop
                _searchView.SetQuery(displayText, false);
                _searchView.QueryTextChange += _searchView_QueryTextChange;
            }
        }

        void UpdateHint()
        {
            if (View == null)
                return;
            _searchView.QueryHint = Frame.DisplayHint ?? string.Empty;
        }

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // An Active change re-syncs the text just as a DisplayText change does; any other
            // property name is ignored.
            if (args.PropertyName == nameof(global::SolmeTix.IEditorFrame.DisplayHint))
                UpdateHint();
            else if (args.PropertyName == nameof(global::SolmeTix.IEditorFrame.Active))
                UpdateText();
            else if (args.PropertyName == nameof(global::SolmeTix.ITextFrame.DisplayText))
                UpdateText();
        }
        void OnViewTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (e.Text == null)
                Frame.Text = null;
            else
                Frame.Text = e.Text.ToString();
        }
        void OnViewFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            Frame.Active = e.HasFocus;
        }
        bool? _manageLengthFilter;
    }
}
