/*
 * Loads an ImageView from the frame's Uri string, at bind and whenever Uri changes. A null or
 * empty string clears the image.
 */
using System.ComponentModel;
using Android.Net;
using Android.Runtime;
using Android.Widget;
using SolmeTix.Presentation.Frames;

namespace SolmeTix.Presentation.Bindings
{
    public class UriImageFrameWithImageViewBinder : BindingController<ImageView, IUriImageFrame>
    {
        protected override void Bind()
        {
            UpdateUrl();
            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // Only a change of Uri triggers reload.
                case nameof(Frame.Uri):
                    UpdateUrl();
                    break;
            }
        }

        private void UpdateUrl()
        {
            if (string.IsNullOrEmpty(Frame.Uri))
            {
                // Passing null clears the image.
                View.SetImageURI(null);
                return;
            }

            // Android's Uri.Parse does not validate the string, so a malformed value yields a Uri
            // that the view may fail to load.
            View.SetImageURI(Uri.Parse(Frame.Uri));
        }
    }



}
