// The library used as an app would: a small screen of stand-in views bound to the framework's
// frames, with a user acting on it, on the main looper as Android runs it.
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using SolmeTix;

Looper.PrepareMainLooper();
Bootstrapper.Run();

// The activity's screen: a text view, an edit text, a check box and a list view.
var activity = new AppCompatActivity();
var label = new TextView(activity) { Id = 1 };
var editor = new EditText(activity) { Id = 2 };
var checkBox = new CheckBox(activity) { Id = 3 };
var list = new ListView(activity) { Id = 4 };
var layout = new LinearLayout(activity);
foreach (var view in new Android.Views.View[] { label, editor, checkBox, list })
    layout.AddView(view);
activity.SetContentView(layout);

// The frames, from the framework's own classes.
var title = new TextFrame("Hello");
var name = new TextEditorFrame("Ann");
var agree = new CheckBoxFrame("I agree", false);
var fruits = new ListFrame<string>(new[] { "apple", "banana", "cherry" })
    .WithAdapter(adapter => adapter.CreateCellViewFunc = style => new TextView(activity));
var clicked = "(none)";
fruits.ItemClicked += item => clicked = item;

string Rows() => string.Join(",", Enumerable.Range(0, list.ChildCount).Select(i => ((TextView)list.GetChildAt(i)).Text));
void Print(string step) => Console.WriteLine(
    $"{step}: view label='{label.Text}' edit='{editor.Text}' check={checkBox.Checked} '{checkBox.Text}' rows=[{Rows()}]" +
    $" | frame title='{title.Text}' name='{name.Text}' agree={agree.Checked} clicked={clicked}");

var steps = new (string Name, Action Act)[]
{
    ("bind", () =>
    {
        activity.BindFrameToChildView(1, title);
        activity.BindFrameToChildView(2, name);
        activity.BindFrameToChildView(3, agree);
        activity.BindFrameToChildView(4, fruits);
    }),
    ("frame text changed", () => title.Text = "Welcome, Ann"),
    ("user types", () => editor.Text = "Bob"),
    ("user taps check box", () => checkBox.PerformClick()),
    ("user clicks row 1", () => list.PerformItemClick(list.GetChildAt(1), 1, 1)),
};

// Each step runs on the main thread; its print is posted after whatever the binders posted.
var handler = new Handler(Looper.MainLooper);
void Run(int i)
{
    if (i == steps.Length)
    {
        Looper.MainLooper.QuitSafely();
        return;
    }
    steps[i].Act();
    handler.Post(() =>
    {
        Print(steps[i].Name);
        handler.Post(() => Run(i + 1));
    });
}
handler.Post(() => Run(0));
Looper.Loop();
