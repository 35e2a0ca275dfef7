/*
 * A base for bindings that start asynchronous work. Each RecreateToken call cancels the token it
 * handed out before and returns a fresh one, and Unbind cancels the current one, so work holding
 * an older token can check IsCancellationRequested and drop its result.
 */
using System.Threading;
using Android.Views;

namespace SolmeTix
{
    public abstract class CancellableBindingController<TView, TFrame> : BindingController<TView, TFrame>
        where TView : View
        where TFrame : class, IFrame
    {
        private CancellationTokenSource _cancellationTokenSource;

        protected override void Bind()
        {
        }

        protected override void Unbind()
        {
            base.Unbind();

            _cancellationTokenSource?.Cancel();
            // Cleared so that the first RecreateToken after a rebind has nothing left to cancel.
            _cancellationTokenSource = null;
        }

        protected CancellationToken RecreateToken()
        {
            var oldTokenSource = _cancellationTokenSource;

            if (oldTokenSource != null)
                oldTokenSource.Cancel();

            _cancellationTokenSource = new CancellationTokenSource();

            return _cancellationTokenSource.Token;
        }
    }



}
