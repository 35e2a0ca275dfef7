using System.Reflection;
using System.Runtime.CompilerServices;
using SolmeTix.Trimming;

namespace SolmeTix
{
    /// <summary>
    /// Binds frames to views through the registered binders and remembers each view's binding.
    /// The methods also serve as extension methods on a view.
    /// </summary>
    public static class FrameBinder
    {
        class Binding
        {
            public object Frame;
            public List<IBindingController> Controllers;
        }

        static readonly ConditionalWeakTable<object, Binding> _bindings = new ConditionalWeakTable<object, Binding>();

        /// <summary>
        /// Creates every registered binder whose view and frame types fit and that accepts the pair,
        /// honouring [RunsAfterTypes]. A view that is already bound is unbound first. An activity's
        /// content view is bound, and the binding is kept under the activity.
        /// </summary>
        public static void Bind(this object view, object frame)
        {
            Unbind(view);
            if (frame == null)
            {
                return;
            }

            var target = view;
            if (view is Android.App.Activity activity)
            {
                var content = (Android.Views.ViewGroup)activity.FindViewById(Android.Resource.Id.Content);
                target = content?.ChildCount > 0 ? content.GetChildAt(0) : null;
                if (target == null)
                {
                    return;
                }
            }

            var binding = new Binding { Frame = frame, Controllers = new List<IBindingController>() };
            _bindings.AddOrUpdate(view, binding);
            foreach (var type in GetBinderTypes(target, frame))
            {
                var controller = (IBindingController)Activator.CreateInstance(type, nonPublic: true);
                if (controller.TryBind(target, frame))
                {
                    binding.Controllers.Add(controller);
                }
            }
        }

        /// <summary>
        /// Ends every binder of the view, last bound first; does nothing for an unbound view.
        /// </summary>
        public static void Unbind(object view)
        {
            if (!_bindings.TryGetValue(view, out var binding))
            {
                return;
            }

            _bindings.Remove(view);
            for (var i = binding.Controllers.Count - 1; i >= 0; i--)
            {
                binding.Controllers[i].EndBinding();
            }
        }

        public static bool IsViewBinded(this object view)
        {
            return _bindings.TryGetValue(view, out _);
        }

        public static object GetBindedFrame(this object view)
        {
            return _bindings.TryGetValue(view, out var binding) ? binding.Frame : null;
        }

        static List<Type> GetBinderTypes(object view, object frame)
        {
            var candidates = new List<Type>();
            foreach (var type in ReflectionTypes.Types)
            {
                if (type.IsAbstract || !TryGetBoundTypes(type, out var viewType, out var frameType))
                {
                    continue;
                }
                if (viewType.IsInstanceOfType(view) && frameType.IsInstanceOfType(frame))
                {
                    candidates.Add(type);
                }
            }

            // A binder waits until the candidates it runs after are placed; a cycle falls back to
            // registration order.
            var ordered = new List<Type>();
            while (candidates.Count > 0)
            {
                var next = candidates.FirstOrDefault(type => !(type.GetCustomAttribute<RunsAfterTypesAttribute>()?.Types ?? Type.EmptyTypes).Any(candidates.Contains))
                    ?? candidates[0];
                candidates.Remove(next);
                ordered.Add(next);
            }
            return ordered;
        }

        static bool TryGetBoundTypes(Type type, out Type viewType, out Type frameType)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(BindingController<,>))
                {
                    var arguments = current.GetGenericArguments();
                    viewType = arguments[0];
                    frameType = arguments[1];
                    return true;
                }
            }
            viewType = null;
            frameType = null;
            return false;
        }
    }
}
