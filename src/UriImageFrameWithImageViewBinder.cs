/*
 * Loads an ImageView's picture from the frame's Uri string when bound and on each Uri change
 * notification.
 */
using System.ComponentModel;
using Android.Net;
using Android.Widget;

namespace SolmeTix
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
            if (args.PropertyName == nameof(Frame.Uri))
            {
                UpdateUrl();
            }
        }

        private void UpdateUrl()
        {
            // A null or empty Uri clears the image with SetImageURI(null) instead of being parsed;
            // any other string is parsed with Android.Net.Uri.Parse.
            if (string.IsNullOrEmpty(Frame.Uri))
            {
                View.SetImageURI(null);
                return;
            }
            View.SetImageURI(Android.Net.Uri.Parse(Frame.Uri));
        }
    }

}
