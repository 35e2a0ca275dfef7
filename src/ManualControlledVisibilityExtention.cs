/*
 * Bridges an object-typed visibility request to an Android View callback: the interface method
 * casts the argument to View, drops anything else, and forwards to the settable delegate.
 */
using Android.Views;
using System;

namespace SolmeTix
{
    public class ManualControlledVisibilityExtention : FrameExtention<IManualControlledVisibility>, IManualControlledVisibility
    {
        public Action<Android.Views.View, bool> ApplyVisualState { get; set; }
        public override IManualControlledVisibility Instance { get { return this; } }
        void IManualControlledVisibility.ApplyVisualState(object view, bool visible)
        {
            var widget = view as Android.Views.View;
            if (widget == null) { return; }
            // This invokes the delegate property, not the interface method.
            ApplyVisualState(widget, visible);
        }
    }
}
