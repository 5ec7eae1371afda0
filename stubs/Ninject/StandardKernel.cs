// Stand-in for Ninject, written from the program's callers (IocNinject, CmaxApi): a small working container.
// It builds classes through their public constructors from the bindings (the constructor with the most parameters
// that can all be resolved), builds an unbound concrete class as a self-binding, injects arrays and lists of all the
// bindings of a service, keeps singletons, runs the activation callbacks, and deactivates and disposes the
// singletons it made when it is disposed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Activation;
using Ninject.Parameters;
using Ninject.Planning.Bindings;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel : IDisposable
    {
        bool IsDisposed { get; }

        IBindingToSyntax<T> Bind<T>();

        IBindingToSyntax<T1, T2> Bind<T1, T2>();

        IBindingToSyntax<object> Bind(params Type[] services);

        IBindingToSyntax<T> Rebind<T>();

        IBindingToSyntax<T1, T2> Rebind<T1, T2>();

        void Unbind<T>();

        void Unbind(Type service);

        IEnumerable<IBinding> GetBindings(Type service);

        T Get<T>(params IParameter[] parameters);

        object Get(Type service, params IParameter[] parameters);
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message)
        {
        }

        public ActivationException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class StandardKernel : IKernel, IContext
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly List<BindingConfiguration> _activatedSingletons = new List<BindingConfiguration>();
        [ThreadStatic] private static Stack<Type> _resolving;

        public bool IsDisposed { get; private set; }

        IKernel IContext.Kernel => this;

        public IBindingToSyntax<T> Bind<T>()
        {
            return new BindingBuilder<T>(this, AddBindings(typeof(T)));
        }

        public IBindingToSyntax<T1, T2> Bind<T1, T2>()
        {
            return new BindingBuilder<T1, T2>(this, AddBindings(typeof(T1), typeof(T2)));
        }

        public IBindingToSyntax<object> Bind(params Type[] services)
        {
            return new BindingBuilder<object>(this, AddBindings(services));
        }

        public IBindingToSyntax<T> Rebind<T>()
        {
            Unbind(typeof(T));
            return Bind<T>();
        }

        public IBindingToSyntax<T1, T2> Rebind<T1, T2>()
        {
            Unbind(typeof(T1));
            Unbind(typeof(T2));
            return Bind<T1, T2>();
        }

        public void Unbind<T>()
        {
            Unbind(typeof(T));
        }

        public void Unbind(Type service)
        {
            lock (_bindings)
            {
                _bindings.RemoveAll(b => b.Service == service);
            }
        }

        public IEnumerable<IBinding> GetBindings(Type service)
        {
            lock (_bindings)
            {
                return _bindings.Where(b => b.Service == service).ToArray();
            }
        }

        public T Get<T>(params IParameter[] parameters)
        {
            return (T)Get(typeof(T), parameters);
        }

        public object Get(Type service, params IParameter[] parameters)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(StandardKernel));
            }

            var bindings = GetBindings(service).Cast<Binding>().ToArray();
            if (bindings.Length > 1)
            {
                throw new ActivationException($"Error activating {service.Name}: more than one matching bindings are available.");
            }

            if (bindings.Length == 1)
            {
                return Activate(bindings[0].Configuration, service, parameters ?? new IParameter[0]);
            }

            if (IsSelfBindable(service))
            {
                // An unbound concrete type is built afresh on each call and no binding is added
                // for it, so GetBindings stays empty for that type; Ninject adds an implicit
                // self-binding to the kernel instead.
                return Create(service, parameters ?? new IParameter[0]);
            }

            throw new ActivationException($"Error activating {service.Name}: no matching bindings are available, and the type is not self-bindable.");
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            BindingConfiguration[] singletons;
            lock (_activatedSingletons)
            {
                singletons = _activatedSingletons.AsEnumerable().Reverse().ToArray();
                _activatedSingletons.Clear();
            }

            foreach (var configuration in singletons)
            {
                var instance = configuration.Instance;
                configuration.Instance = null;
                foreach (var deactivate in configuration.Deactivations)
                {
                    deactivate(instance);
                }

                (instance as IDisposable)?.Dispose();
            }

            lock (_bindings)
            {
                _bindings.Clear();
            }
        }

        private BindingConfiguration AddBindings(params Type[] services)
        {
            var configuration = new BindingConfiguration();
            lock (_bindings)
            {
                foreach (var service in services)
                {
                    _bindings.Add(new Binding(service, configuration));
                }
            }

            return configuration;
        }

        private object Activate(BindingConfiguration configuration, Type service, IParameter[] parameters)
        {
            if (!configuration.IsSingleton)
            {
                return CreateAndActivate(configuration, service, parameters);
            }

            lock (configuration)
            {
                if (configuration.Instance == null)
                {
                    configuration.Instance = CreateAndActivate(configuration, service, parameters);
                    lock (_activatedSingletons)
                    {
                        _activatedSingletons.Add(configuration);
                    }
                }

                return configuration.Instance;
            }
        }

        private object CreateAndActivate(BindingConfiguration configuration, Type service, IParameter[] parameters)
        {
            object instance;
            if (configuration.HasConstant)
            {
                instance = configuration.Constant;
            }
            else if (configuration.Method != null)
            {
                instance = configuration.Method(this);
            }
            else
            {
                instance = Create(configuration.Implementation ?? service, parameters);
            }

            foreach (var activate in configuration.Activations)
            {
                activate(instance);
            }

            return instance;
        }

        private object Create(Type type, IParameter[] parameters)
        {
            var resolving = _resolving ?? (_resolving = new Stack<Type>());
            if (resolving.Contains(type))
            {
                throw new ActivationException($"Error activating {type.Name}: a cyclical dependency was detected ({string.Join(" <- ", resolving.Select(t => t.Name))}).");
            }

            // Only public constructors count and the longest resolvable one wins; no Inject
            // attribute is read, and no properties or methods are injected, whereas Ninject
            // prefers a constructor marked with Inject and also injects marked properties.
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .ToArray();
            if (constructors.Length == 0)
            {
                throw new ActivationException($"Error activating {type.Name}: it has no public constructor.");
            }

            var constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p, parameters))) ?? constructors[0];
            resolving.Push(type);
            try
            {
                var arguments = constructor.GetParameters().Select(p => Resolve(type, p, parameters)).ToArray();
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw new ActivationException($"Error activating {type.Name}: {e.InnerException.Message}", e.InnerException);
            }
            finally
            {
                resolving.Pop();
            }
        }

        private bool CanResolve(ParameterInfo parameter, IParameter[] parameters)
        {
            return parameters.OfType<ConstructorArgument>().Any(a => a.Name == parameter.Name)
                || parameter.HasDefaultValue
                || ElementTypeOfMany(parameter.ParameterType) != null
                || GetBindings(parameter.ParameterType).Any()
                || IsSelfBindable(parameter.ParameterType);
        }

        private object Resolve(Type target, ParameterInfo parameter, IParameter[] parameters)
        {
            var argument = parameters.OfType<ConstructorArgument>().FirstOrDefault(a => a.Name == parameter.Name);
            if (argument != null)
            {
                return argument.Value;
            }

            var element = ElementTypeOfMany(parameter.ParameterType);
            if (element != null)
            {
                var all = GetBindings(element).Cast<Binding>().Select(b => Activate(b.Configuration, element, new IParameter[0])).ToArray();
                var array = Array.CreateInstance(element, all.Length);
                Array.Copy(all, array, all.Length);
                return parameter.ParameterType.IsArray || parameter.ParameterType.IsInterface
                    ? array
                    : Activator.CreateInstance(parameter.ParameterType, array);
            }

            if (parameter.HasDefaultValue && !GetBindings(parameter.ParameterType).Any() && !IsSelfBindable(parameter.ParameterType))
            {
                return parameter.DefaultValue;
            }

            try
            {
                return Get(parameter.ParameterType);
            }
            catch (ActivationException e)
            {
                throw new ActivationException($"Error activating {target.Name}, parameter {parameter.Name}: {e.Message}", e);
            }
        }

        private static Type ElementTypeOfMany(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }

            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                if (definition == typeof(IEnumerable<>) || definition == typeof(List<>) || definition == typeof(IList<>)
                    || definition == typeof(ICollection<>) || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }

            return null;
        }

        private static bool IsSelfBindable(Type type)
        {
            return !type.IsInterface && !type.IsAbstract && !type.IsValueType && type != typeof(string)
                && !type.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(type);
        }
    }
}
