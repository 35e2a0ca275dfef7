/*
 * Keeps an ImageView showing the image at a frame's Uri: it loads the image on bind, reloads it
 * whenever the frame reports a Uri change, and stops listening on unbind.
 */
using Android.Widget;

namespace SolmeTix.Presentation.Bindings
{
	public class ImageFrameWithImageViewBinder : BindingController<ImageView, IImageFrame>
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
		
		private void OnFramePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(Frame.Uri)) UpdateUrl();
		}
		
		private void UpdateUrl()
		{
			// A null or empty Uri clears the image rather than being parsed.
			if (string.IsNullOrEmpty(Frame.Uri)) View.SetImageURI(null);
			else View.SetImageURI(Android.Net.Uri.Parse(Frame.Uri));
		}
		
	}
}
