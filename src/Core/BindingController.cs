using System.ComponentModel;

namespace SolmeTix
{
    /// <summary>
    /// Orders a binder after the given binders when they bind the same view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RunsAfterTypesAttribute : Attribute
    {
        public RunsAfterTypesAttribute(params Type[] types)
        {
            Types = types;
        }

        public Type[] Types { get; }
    }

    interface IBindingController
    {
        bool TryBind(object view, object frame);
        void EndBinding();
    }

    /// <summary>
    /// Keeps one view of type TView in step with one frame of type TFrame. FrameBinder creates one
    /// instance per binding.
    /// </summary>
    public abstract class BindingController<TView, TFrame> : IBindingController
        where TView : class
        where TFrame : class
    {
        readonly List<(INotifyPropertyChanged Source, string Name, Action Handler, PropertyChangedEventHandler Listener)> _subscriptions = new();

        protected TView View { get; private set; }

        protected TFrame Frame { get; private set; }

        protected bool IsBinded { get; private set; }

        protected virtual bool CanBind => true;

        protected virtual bool NeedUnbind => true;

        protected abstract void Bind();

        /// <summary>
        /// Detaches the handlers added through SubscribeOnPropertyChanged.
        /// </summary>
        protected virtual void Unbind()
        {
            foreach (var subscription in _subscriptions)
            {
                subscription.Source.PropertyChanged -= subscription.Listener;
            }
            _subscriptions.Clear();
        }

        /// <summary>
        /// Calls the handler whenever the source reports the property; subscribing the same
        /// handler again for the same property adds nothing.
        /// </summary>
        protected void SubscribeOnPropertyChanged(INotifyPropertyChanged source, string propertyName, Action handler)
        {
            if (_subscriptions.Any(x => x.Source == source && x.Name == propertyName && x.Handler == handler))
            {
                return;
            }

            PropertyChangedEventHandler listener = (sender, args) =>
            {
                if (args.PropertyName == propertyName)
                {
                    handler();
                }
            };
            source.PropertyChanged += listener;
            _subscriptions.Add((source, propertyName, handler, listener));
        }

        protected void RunOnUIThread(Action action)
        {
            Service<IMainThreadDispatcher>.GetInstance().BeginInvoke(action);
        }

        bool IBindingController.TryBind(object view, object frame)
        {
            View = (TView)view;
            Frame = (TFrame)frame;
            if (!CanBind)
            {
                View = null;
                Frame = null;
                return false;
            }

            IsBinded = true;
            Bind();
            return true;
        }

        void IBindingController.EndBinding()
        {
            if (NeedUnbind)
            {
                Unbind();
            }
            IsBinded = false;
            View = null;
            Frame = null;
        }
    }
}
