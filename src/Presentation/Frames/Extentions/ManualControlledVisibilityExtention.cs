/*
 * A frame extension that lets a caller choose how a view shows visibility. The caller assigns
 * ApplyVisualState, and the interface method passes Android views to it; other objects are
 * ignored.
 */
using System;
using Android.Views;

namespace SolmeTix.Presentation.Frames.Extentions
{
    public class ManualControlledVisibilityExtention : FrameExtention<IManualControlledVisibility>, IManualControlledVisibility
    {
        public Action<View, bool> ApplyVisualState { get; set; }

        public override IManualControlledVisibility Instance
        {
            get { return this; }
        }

        void IManualControlledVisibility.ApplyVisualState(object view, bool visible)
        {
            if(!(view is View widget))
                return;

            // ApplyVisualState must be assigned before use, because invoking a null delegate
            // throws.
            ApplyVisualState.Invoke(widget, visible);
        }
    }



}
