// Stand-in for the Android platform (AndroidX.Fragment): fragments and their manager. A transaction
// is applied at once when committed: an added fragment's view (OnCreateView) goes into its container,
// Replace first removes the container's fragments, AddToBackStack records a back stack entry.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _fragmentManager;

        public FragmentManager SupportFragmentManager => _fragmentManager ??= new FragmentManager(this);
    }

    public class Fragment : Java.Lang.Object
    {
        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        public View View { get; internal set; }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity _activity;
        readonly List<Fragment> _added = new();
        readonly List<BackStackEntry> _backStack = new();

        internal FragmentManager(FragmentActivity activity)
        {
            _activity = activity;
        }

        public int BackStackEntryCount => _backStack.Count;

        public FragmentTransaction BeginTransaction() => new(this);

        public IBackStackEntry GetBackStackEntryAt(int index) => _backStack[index];

        /// <returns>the most recently added fragment with this tag, or null</returns>
        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        internal void Add(int containerViewId, Fragment fragment, string tag)
        {
            fragment.Tag = tag;
            fragment.Id = containerViewId;
            _added.Add(fragment);
            if (containerViewId == 0)
                return;
            var container = _activity.FindViewById<ViewGroup>(containerViewId)
                            ?? throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + containerViewId.ToString("x") + " for fragment " + fragment);
            fragment.View = fragment.OnCreateView(_activity.LayoutInflater, container, null);
            if (fragment.View != null)
                container.AddView(fragment.View);
        }

        internal void RemoveAll(int containerViewId)
        {
            foreach (var fragment in _added.Where(f => f.Id == containerViewId).ToArray())
            {
                _added.Remove(fragment);
                if (fragment.View?.Parent is ViewGroup parent)
                    parent.RemoveView(fragment.View);
                fragment.View = null;
            }
        }

        internal void PushBackStack(string name) => _backStack.Add(new BackStackEntry(name));

        public interface IBackStackEntry : Android.Runtime.IJavaObject
        {
            string Name { get; }
        }

        sealed class BackStackEntry : Java.Lang.Object, IBackStackEntry
        {
            public BackStackEntry(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Action> _operations = new();
        bool _committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _operations.Add(() => _manager.Add(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _operations.Add(() =>
            {
                _manager.RemoveAll(containerViewId);
                _manager.Add(containerViewId, fragment, tag);
            });
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            _operations.Add(() => _manager.PushBackStack(name));
            return this;
        }

        /// <summary>Applies the transaction at once.</summary>
        public int Commit()
        {
            if (_committed)
                throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
            // Android only schedules the operations on commit and runs them later on the main
            // thread, while here they have all run before Commit returns.
            foreach (var operation in _operations)
                operation();
            // This gives the last back stack index even when this transaction added no entry (-1
            // when the stack is empty), while Android returns a negative number for a commit not
            // added to the back stack.
            return _manager.BackStackEntryCount - 1;
        }
    }
}
