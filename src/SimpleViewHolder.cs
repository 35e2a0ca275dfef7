/*
 * A RecyclerView view holder that only wraps an item view and adds no fields or behavior of its
 * own.
 */
using Android.Views;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace SolmeTix
{
    /// <summary>
    /// Simple ViewHolder.
    /// </summary>
    public class SimpleViewHolder : RecyclerView.ViewHolder
    {
        public SimpleViewHolder(View itemView) : base(itemView)
        {

        }

        /// <summary>
        /// The handle-and-ownership constructor lets the Android binding create a managed wrapper
        /// around an existing Java instance.
        /// </summary>
        public SimpleViewHolder(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }
    }
}
