using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;

namespace System
{
    public static class ViewExtentionMethods
    {
        /// <summary>
        /// Walks depth-first: the view itself, then each child's subtree in child order. The walk
        /// is lazy, so changing the hierarchy during enumeration changes the result.
        /// </summary>
        public static IEnumerable<T> FindAllViews<T>(this Android.Views.View self) where T : class
        {
            if (self is T typedSelf)
                yield return typedSelf;

            var selfAsGroup = self as Android.Views.ViewGroup;
            if (selfAsGroup == null)
                yield break;

            for (int i = 0; i < selfAsGroup.ChildCount; i++)
                foreach (T resultItem in selfAsGroup.GetChildAt(i).FindAllViews<T>())
                    yield return resultItem;
        }

        /// <summary>
        /// Returns the first match in the same depth-first order as FindAllViews, or null when
        /// nothing matches.
        /// </summary>
        public static T FindViewByType<T>(this Android.Views.View self) where T : class
        {
            var match = self as T;

            if (match != null)
                return match;

            var selfAsGroup = self as Android.Views.ViewGroup;
            if (selfAsGroup == null)
                return match;

            for (int i = 0; i < selfAsGroup.ChildCount; i++)
                if ((match = selfAsGroup.GetChildAt(i).FindViewByType<T>()) != null)
                    return match;

            return match;
        }

        public static AndroidX.Fragment.App.Fragment GetTopFragment(this AndroidX.AppCompat.App.AppCompatActivity activity)
        {
            var fm = activity.SupportFragmentManager;
            // Fragments added without a back stack entry are not seen here, so this returns null
            // even if such fragments are shown.
            if (fm.BackStackEntryCount == 0)
            {
                return null;
            }

            // The entry name must equal the fragment's tag, or FindFragmentByTag returns null.
            var tag = fm.GetBackStackEntryAt(fm.BackStackEntryCount - 1).Name;
            return fm.FindFragmentByTag(tag);
        }

        public static void BindFrame(this AndroidX.AppCompat.App.AppCompatActivity activity, object viewModel)
        {
            SolmeTix.FrameBinder.Bind(activity, viewModel);
        }

        public static void BindFrameToChildView(this AndroidX.AppCompat.App.AppCompatActivity activity, int viewId, object frame)
        {
            SolmeTix.FrameBinder.Bind(activity.FindViewById(viewId), frame);
        }

        public static void BindFrameToChildView(this Android.Views.View view, int viewId, object frame)
        {
            SolmeTix.FrameBinder.Bind(view.FindViewById(viewId), frame);
        }

        public static void BindFrame(this Android.Views.View view, object frame)
        {
            SolmeTix.FrameBinder.Bind(view, frame);
        }

        public static void UnbindFrame(this AndroidX.AppCompat.App.AppCompatActivity activity)
        {
            // Checking first makes unbinding an unbound activity a no-op.
            if (SolmeTix.FrameBinder.IsViewBinded(activity))
                SolmeTix.FrameBinder.Unbind(activity);
        }

        public static void UnbindFrame(this Android.Views.View view)
        {
            if (SolmeTix.FrameBinder.IsViewBinded(view))
                SolmeTix.FrameBinder.Unbind(view);
        }

        /// <summary>
        /// Each child's subtree is unbound before the view itself. Unlike UnbindFrame, this calls
        /// Unbind without checking IsViewBinded.
        /// </summary>
        public static void UnbindFrameAndChildren(this Android.Views.View view)
        {
            view.UnbindViewGroupChildren();
            SolmeTix.FrameBinder.Unbind(view);
        }

        static void UnbindViewGroupChildren(this Android.Views.View view)
        {
            var viewGroup = view as Android.Views.ViewGroup;
            if (viewGroup == null)
                return;

            for (int i = 0; i < viewGroup.ChildCount; i++)
                viewGroup.GetChildAt(i).UnbindFrameAndChildren();
        }

        public static T InjectManualControlledVisibility<T>(this T self, Action<Android.Views.View, bool> applyVisualState)
            where T : SolmeTix.IFrame
        {
            // Returns self so the call can be chained while setting up a frame.
            self.Inject<SolmeTix.IManualControlledVisibility>(new SolmeTix.ManualControlledVisibilityExtention() { ApplyVisualState = applyVisualState });

            return self;
        }

        /// <summary>
        /// Calculate the smallest inSampleSize value that is a power of 2 and makes both
        /// half height and half width smaller than the requested height and width.
        /// </summary>
        public static int CalculateInSampleSize(this Android.Graphics.BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
                // Raw height and width of image
                var height = options.OutHeight;
            var width = options.OutWidth;
            var inSampleSize = 1;

            // An image that already fits both requested sizes keeps 1, which means full size.
            if (height > reqHeight || width > reqWidth)
            {

                var halfHeight = height / 2;
                var halfWidth = width / 2;

                // Example: a 2000x1500 image requested at 500x500 gives halves of 1000x750. 1000/1
                // and 1000/2 are both >= 500, so the loop doubles twice and returns 4, which
                // decodes to 500x375. The result is always a power of two.
                while ((halfHeight / inSampleSize) >= reqHeight
                        || (halfWidth / inSampleSize) >= reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return inSampleSize;
        }

        /// <summary>
        /// Decodes a bitmap from a resource into a bitmap
        /// that is scaled down (from one of the standard sample scale sizes)
        /// towards the size of the destination bitmap.
        /// Use this method when you know the exact
        /// size of the destination bitmap.
        /// </summary>
        public static Bitmap DecodeSampledBitmapFromResource(this Android.Content.Res.Resources res, int resId, int reqWidth, int reqHeight, Action<int, int> onBoundsDecoded = null)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            BitmapFactory.Options options = new BitmapFactory.Options();
            // A bounds-only decode allocates no pixels and only fills OutWidth and OutHeight. The
            // same options object is reused below, so InJustDecodeBounds must be set back to false
            // or the second decode also returns no bitmap.
            options.InJustDecodeBounds = true;
            Android.Graphics.BitmapFactory.DecodeResource(res, resId, options);
            {
                // The callback gets the source size, not the sampled size. BitmapFactory sets both
                // values to -1 when the data cannot be decoded.
                onBoundsDecoded?.Invoke(options.OutWidth, options.OutHeight);
            }

            // Calculate inSampleSize
            options.InSampleSize = options.CalculateInSampleSize(reqWidth, reqHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;

            // The result is about OutWidth/InSampleSize by OutHeight/InSampleSize, so it can stay
            // larger than requested.
            return Android.Graphics.BitmapFactory.DecodeResource(res, resId, options);
        }

        /// <summary>
        /// Decodes a bitmap from in-memory bytes into a bitmap
        /// that is scaled down (from one of the standard sample scale sizes)
        /// towards the size of the destination bitmap.
        /// Use this method when you know the exact
        /// size of the destination bitmap.
        /// </summary>
        public static Bitmap DecodeSampledBitmap(this byte[] bytes, int reqWidth, int reqHeight, Action<int, int> onBoundsDecoded = null)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            // The bounds pass reads the whole array and creates no bitmap.
            Android.Graphics.BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);
            {
                onBoundsDecoded?.Invoke(options.OutWidth, options.OutHeight);
            }

            // Calculate inSampleSize
            options.InSampleSize = options.CalculateInSampleSize(reqWidth, reqHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;

            return Android.Graphics.BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);
        }

        /// <summary>
        /// Async variant that takes the bytes not blocking UI thread access
        /// </summary>
        public static async Task<Bitmap> DecodeSampledBitmapAsync(this byte[] bytes, int reqWidth, int reqHeight, Action<int, int> onBoundsDecoded = null)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            await Android.Graphics.BitmapFactory.DecodeByteArrayAsync(bytes, 0, bytes.Length, options);
            {
                // This callback runs after the first await has completed.
                onBoundsDecoded?.Invoke(options.OutWidth, options.OutHeight);
            }

            // Calculate inSampleSize
            options.InSampleSize = options.CalculateInSampleSize(reqWidth, reqHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;

            return await Android.Graphics.BitmapFactory.DecodeByteArrayAsync(bytes, 0, bytes.Length, options);
        }

        /// <summary>
        /// Async variant which performs the byte decoding with out a in app sample size
        /// </summary>
        public static async Task<Bitmap> DecodeBitmapAsync(this byte[] bytes)
        {
            // Decodes with no sample size, so the bitmap has the full source size.
            return await Android.Graphics.BitmapFactory.DecodeByteArrayAsync(bytes, 0, bytes.Length);
        }
    }
}
