namespace SolmeTix
{
    /// <summary>
    /// A part of the application that registers its services when the bootstrapper runs.
    /// </summary>
    public abstract class Module
    {
        public abstract void RegisterServices(ICompositionBatch batch);
    }

    /// <summary>
    /// Collects the registrations of one bootstrapper run.
    /// </summary>
    public interface ICompositionBatch
    {
        /// <summary>
        /// Registers the factory of T's single instance; a later registration replaces an earlier
        /// one.
        /// </summary>
        void Replace<T>(Func<T> factory) where T : class;
    }

    /// <summary>
    /// Lets each module register its services in order, then makes them reachable through
    /// Service&lt;T&gt;.
    /// </summary>
    public class BootstrapperRunner
    {
        public void Run(Module[] modules)
        {
            var batch = new CompositionBatch();
            foreach (var module in modules)
            {
                module.RegisterServices(batch);
            }

            foreach (var registration in batch.Registrations.Values)
            {
                registration();
            }
        }

        class CompositionBatch : ICompositionBatch
        {
            public readonly Dictionary<Type, Action> Registrations = new Dictionary<Type, Action>();

            public void Replace<T>(Func<T> factory) where T : class
            {
                Registrations[typeof(T)] = () => Service<T>.Register(factory);
            }
        }
    }

    /// <summary>
    /// The single instance of a registered service, created by its factory on first use.
    /// </summary>
    public static class Service<T> where T : class
    {
        static readonly object _lock = new object();
        static Func<T> _factory;
        static T _instance;

        internal static void Register(Func<T> factory)
        {
            lock (_lock)
            {
                _factory = factory;
                _instance = null;
            }
        }

        public static T GetInstance()
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    if (_factory == null)
                    {
                        throw new InvalidOperationException($"No {typeof(T).Name} is registered.");
                    }
                    _instance = _factory();
                }
                return _instance;
            }
        }
    }
}
