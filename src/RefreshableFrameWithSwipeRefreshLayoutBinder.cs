/*
 * Connects a SwipeRefreshLayout's pull gesture to the frame: a pull calls StartRefresh, and the
 * spinner is hidden when the frame raises OnRefreshed, whatever the result.
 */
using AndroidX.SwipeRefreshLayout.Widget;
using System;

namespace SolmeTix
{
    public class RefreshableFrameWithSwipeRefreshLayoutBinder : BindingController<SwipeRefreshLayout, RefreshableFrame>
    {
        protected override void Bind()
        {
            View.Refresh += ViewRefresh;
            Frame.OnRefreshed += FrameOnRefreshed;
            // Enabled so the layout accepts the pull gesture.
            View.Enabled = true;
        }

        private void FrameOnRefreshed(RefreshResultEnum result)
        {
            View.Refreshing = false;
        }

        private void ViewRefresh(object sender, EventArgs e)
        {
            Frame.StartRefresh();
        }

        protected override void Unbind()
        {
            View.Refresh -= ViewRefresh;
            Frame.OnRefreshed -= FrameOnRefreshed;
            base.Unbind();
        }
    }

}
