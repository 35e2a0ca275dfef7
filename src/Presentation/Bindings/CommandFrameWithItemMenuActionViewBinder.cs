/*
 * Ties a menu item to a command frame. A click listener runs the frame's command, and the item's
 * visible and enabled flags follow the frame's State, applied on the UI thread through
 * RunOnUIThread. The flags are also set once at bind, after the listener is installed.
 */
using System;
using Android.Views;

namespace SolmeTix
{
    public class CommandFrameWithItemMenuActionViewBinder : BindingController<IMenuItem, ICommandFrame>
    {
        private Listener _listener;

        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.State), OnStateChanged);
            View.SetOnMenuItemClickListener(_listener = new Listener(View, Frame));
            UpdateViewState();
        }

        protected override void Unbind()
        {
            // Clicks on the item no longer run the frame's command.
            View.SetOnMenuItemClickListener(null);
            base.Unbind();
        }

        private void OnStateChanged()
        {
            // The update is routed through RunOnUIThread, so the menu item is only touched from
            // the UI thread, whichever thread changed State.
            RunOnUIThread(UpdateViewState);
        }

        private void UpdateViewState()
        {
            View.SetVisible(Frame.IsVisible());
            View.SetEnabled(Frame.IsEnabled());
        }

        /// <summary>
        /// Derives from Java.Lang.Object because Android calls this listener as a Java object.
        /// </summary>
        class Listener : Java.Lang.Object, IMenuItemOnMenuItemClickListener
        {
            private IMenuItem _view;
            private ICommandFrame _frame;

            public Listener(IMenuItem view, ICommandFrame frame)
            {
                _view = view;
                _frame = frame;
            }

            public bool OnMenuItemClick(IMenuItem item)
            {
                // The command runs only for the menu item this listener was created for.
                if (item.ItemId == _view.ItemId)
                {
                    _frame.Execute();
                }
                // Returning true marks every click as handled, including clicks on other items, so
                // Android does not process it further.
                return true;
            }


        }

    }



}
