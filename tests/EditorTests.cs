/*
 * Checks that a TextEditorFrame drives an EditText or a menu item's SearchView. Text, hint, length
 * limit, input type and return key reach the view. Typing, focus and editor actions come back to
 * the frame, and a ButtonFrame can be typed into and clicked. Also checks that the caret and
 * selection survive frame writes. A length cut is not written back to the frame, and the binder
 * adds its own length filter only when the view has none.
 */
using Android.Text;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;

namespace SolmeTix.Tests;

public class EditorTests
{
    [Fact]
    public void ATextEditorFrameAndAnEditTextFollowEachOther()
    {
        MainLoop.Run(() =>
        {
            var view = new EditText(new AppCompatActivity());
            var frame = new TextEditorFrame("Ann") { DisplayHint = "Name", MaxLength = 5, InputType = InputType.Email, ReturnKeyType = EditorRequestType.Send };
            var requests = new List<EditorRequestType>();
            frame.EditorActionRequested += requests.Add;

            view.BindFrame(frame);
            Assert.Equal("Ann", view.Text);
            Assert.Equal("Name", view.Hint);
            // InputType.Email maps to a text class with the email address variation.
            Assert.Equal(InputTypes.ClassText | InputTypes.TextVariationEmailAddress, view.InputType);
            Assert.Equal(ImeAction.Send, view.ImeOptions);

            view.RequestFocus();
            Assert.True(frame.Active);
            // MaxLength 5 keeps only "Ann" plus "ab" of the typed "abcdef".
            view.Append("abcdef");
            Assert.Equal("Annab", frame.Text);
            // The Send editor action raises EditorActionRequested with Send.
            view.OnEditorAction(ImeAction.Send);
            Assert.Equal(new[] { EditorRequestType.Send }, requests);
            view.ClearFocus();
            // Losing focus sets Active back to false.
            Assert.False(frame.Active);

            frame.Text = "Bob";
            frame.DisplayHint = "First name";
            frame.InputType = InputType.Default;
            frame.ReturnKeyType = EditorRequestType.Done;
            // A maximum of 0 lifts the limit, so the whole typed "by the way" is kept below.
            frame.MaxLength = 0;
            Assert.Equal("Bob", view.Text);
            Assert.Equal("First name", view.Hint);
            // InputType.Default maps to multi-line text.
            Assert.Equal(InputTypes.ClassText | InputTypes.TextFlagMultiLine, view.InputType);
            Assert.Equal(ImeAction.Done, view.ImeOptions);
            view.Append("by the way");
            Assert.Equal("Bobby the way", frame.Text);
            // A negative maximum removes the limit, as 0 does.
            frame.MaxLength = 20;
            // After the limit of 20 is set, -1 lifts it again: "Bobby the way, friend" has 21
            // characters and all of them stay.
            frame.MaxLength = -1;
            view.Append(", friend");
            Assert.Equal("Bobby the way, friend", frame.Text);
        });
    }

    [Fact]
    public void ASearchViewOfAMenuItemEditsATextEditorFrame()
    {
        MainLoop.Run(() =>
        {
            var activity = new AppCompatActivity();
            var item = new Toolbar(activity).Menu.Add(0, 1, 0, "Search");
            var search = new SearchView(activity);
            // The binder drives the SearchView set as the item's action view.
            item.SetActionView(search);
            var frame = new TextEditorFrame { DisplayHint = "Find", ReturnKeyType = EditorRequestType.Search };
            var requests = new List<EditorRequestType>();
            frame.EditorActionRequested += requests.Add;

            FrameBinder.Bind(item, frame);
            Assert.Equal("Find", search.QueryHint);
            search.RequestFocus();
            Assert.True(frame.Active);
            // Submitting "cats" writes the text into the frame and also raises a Search request.
            search.SetQuery("cats", true);
            Assert.Equal("cats", frame.Text);
            Assert.Equal(new[] { EditorRequestType.Search }, requests);

            frame.Text = "dogs";
            frame.DisplayHint = "Find pets";
            Assert.Equal("dogs", search.Query);
            Assert.Equal("Find pets", search.QueryHint);
        });
    }

    [Fact]
    public void AButtonFrameInAnEditTextTakesTheTypedTextAndTheClick()
    {
        MainLoop.Run(() =>
        {
            var view = new EditText(new AppCompatActivity());
            var runs = 0;
            var frame = new ButtonFrame("Go", () => runs++);

            // A ButtonFrame's text is editable in an EditText, and a click on the view runs the
            // frame's action.
            view.BindFrame(frame);
            Assert.Equal("Go", view.Text);
            view.Append(" on");
            Assert.Equal("Go on", frame.Text);
            frame.Text = "Stop";
            Assert.Equal("Stop", view.Text);
            view.PerformClick();
            Assert.Equal(1, runs);
        });
    }

    [Fact]
    public void TheEditorKeepsTheUsersCaretAndSelection()
    {
        MainLoop.Run(() =>
        {
            var view = new EditText(new AppCompatActivity());
            var frame = new TextEditorFrame("hello");
            view.BindFrame(frame);

            // Gaining focus keeps a selection.
            view.SetSelection(1, 4);
            view.RequestFocus();
            Assert.Equal((1, 4), (view.SelectionStart, view.SelectionEnd));

            // Typing leaves the caret after the typed text: no text binder writes the text again.
            view.Append("!");
            Assert.Equal((6, 6), (view.SelectionStart, view.SelectionEnd));

            // A frame write keeps a caret in the middle, clamped to the new text.
            view.SetSelection(3);
            frame.Text = "help me";
            // The text "help me" is longer than 3 characters, so the caret stays at 3.
            Assert.Equal(3, view.SelectionStart);
            frame.Text = "he";
            // The text "he" has only 2 characters, so the caret is clamped to 2.
            Assert.Equal(2, view.SelectionStart);
        });
    }

    [Fact]
    public void AFrameWriteCutByTheLengthLimitIsNotWrittenBackToTheFrame()
    {
        MainLoop.Run(() =>
        {
            var view = new EditText(new AppCompatActivity());
            var frame = new TextEditorFrame { MaxLength = 3 };
            view.BindFrame(frame);
            view.RequestFocus();
            var writes = new List<string>();
            // Records every write of Text, to show that the view's shortened text never comes back
            // as a second write.
            frame.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(frame.Text)) writes.Add(frame.Text); };

            frame.Text = "abcdef";

            // The view shows only 3 characters, while the frame keeps the full "abcdef" from its
            // single write.
            Assert.Equal("abc", view.Text);
            Assert.Equal(new[] { "abcdef" }, writes);
        });
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheEditorOwnsTheLengthFilterOnlyWhenTheViewHasNone(bool preset)
    {
        MainLoop.Run(() =>
        {
            var view = new EditText(new AppCompatActivity());
            if (preset)
                view.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(6) });
            view.BindFrame(new TextEditorFrame { MaxLength = 3 });

            view.Append("abcdefgh");
            // The preset filter caps the text at 6 characters; otherwise the binder's filter caps
            // it at 3.
            Assert.Equal(preset ? "abcdef" : "abc", view.Text);

            view.UnbindFrame();
            view.Text = "abcdefgh";
            // Unbinding removes only the filter the binder added, so the preset cap of 6 still
            // holds.
            Assert.Equal(preset ? "abcdef" : "abcdefgh", view.Text);
        });
    }
}
