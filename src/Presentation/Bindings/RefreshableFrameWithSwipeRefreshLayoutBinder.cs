/*
 * Connects pull-to-refresh: a swipe on the layout starts the frame's refresh, and the spinner is
 * hidden when the frame raises OnRefreshed, whatever the result. The layout is enabled at bind.
 */
using System;
using AndroidX.SwipeRefreshLayout.Widget;
using SolmeTix.Presentation.Frames.Extentions;

namespace SolmeTix.Presentation.Bindings
{
    public class RefreshableFrameWithSwipeRefreshLayoutBinder : BindingController<SwipeRefreshLayout, RefreshableFrame>
    {
        protected override void Bind()
        {
            View.Refresh += ViewRefresh;
            Frame.OnRefreshed += FrameOnRefreshed;
            // The layout stays enabled after Unbind, since Unbind does not change this flag.
            View.Enabled = true;
        }

        private void FrameOnRefreshed(RefreshResultEnum result)
        {
            View.Refreshing = false;
        }

        void ViewRefresh(object sender, EventArgs e)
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
