// Stand-in for the Android platform (AndroidX.AppCompat): the compat activity, alert dialog,
// toolbar and search view. SearchView.SetQuery is also how a user's typing and submitting arrive.
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
    }

    /// <summary>An alert dialog: title (Android.Resource.Id.Title), message (Id.Message) and buttons
    /// (GetButton; a click runs the button's handler, then dismisses the dialog).</summary>
    public class AlertDialog : Android.App.Dialog
    {
        readonly Android.App.AlertLayout _layout;

        AlertDialog(Context context) : base(context)
        {
            _layout = new Android.App.AlertLayout(this);
        }

        public Button GetButton(int whichButton) => _layout.GetButton(whichButton);

        internal override void OnCreate() => SetContentView(_layout.Build());

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog._layout.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog._layout.Message = message;
                return this;
            }

            /// <summary>The icon's drawable id (this stand-in does not draw it).</summary>
            public Builder SetIcon(int iconId) => this;

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
                => SetButton(DialogButtonType.Positive, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
                => SetButton(DialogButtonType.Negative, text, handler);

            Builder SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._layout.SetButton((int)which, text, w => handler?.Invoke(_dialog, new DialogClickEventArgs(w)));
                return this;
            }

            /// <summary>
            /// Create returns the one dialog made when the builder was constructed, so calling it
            /// twice gives the same object; the AndroidX builder makes a new dialog on each call.
            /// </summary>
            public AlertDialog Create() => _dialog;
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        readonly IMenu _menu = new Android.Views.Menu();

        public Toolbar(Context context) : base(context)
        {
        }

        public string Title { get; set; }

        public IMenu Menu => _menu;
    }

    public class SearchView : LinearLayout
    {
        string _query = string.Empty;

        public SearchView(Context context) : base(context)
        {
            Focusable = true;
            FocusableInTouchMode = true;
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public string Query => _query;

        public string QueryHint { get; set; }

        /// <summary>Sets the query text (QueryTextChange when it differs); with submit, submits a
        /// non-blank query (QueryTextSubmit).</summary>
        public void SetQuery(string query, bool submit)
        {
            query ??= string.Empty;
            if (query != _query)
            {
                _query = query;
                QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(query));
            }
            if (submit && query.Trim().Length > 0)
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(query));
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(string newText)
            {
                NewText = newText;
            }

            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(string query)
            {
                Query = query;
            }

            public string Query { get; }
        }
    }
}
