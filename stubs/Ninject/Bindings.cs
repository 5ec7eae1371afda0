// Stand-in for Ninject, written from the program's callers (IocNinject, CmaxApi): the binding syntax, the bindings,
// the parameters and the activation context of the container in StandardKernel.cs.
using System;
using System.Collections.Generic;

namespace Ninject.Activation
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }
}

namespace Ninject.Parameters
{
    public interface IParameter
    {
        string Name { get; }
    }

    /// <summary>
    /// A value handed to the constructor parameter of the same name of the class that is asked for.
    /// </summary>
    public class ConstructorArgument : IParameter
    {
        public ConstructorArgument(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}

namespace Ninject.Planning.Bindings
{
    public interface IBinding
    {
        Type Service { get; }
    }

    internal class BindingConfiguration
    {
        public Type Implementation { get; set; }

        public Func<Activation.IContext, object> Method { get; set; }

        public bool HasConstant { get; set; }

        public object Constant { get; set; }

        public bool IsSingleton { get; set; }

        public object Instance { get; set; }

        public List<Action<object>> Activations { get; } = new List<Action<object>>();

        public List<Action<object>> Deactivations { get; } = new List<Action<object>>();
    }

    internal class Binding : IBinding
    {
        public Binding(Type service, BindingConfiguration configuration)
        {
            Service = service;
            Configuration = configuration;
        }

        public Type Service { get; }

        public BindingConfiguration Configuration { get; }
    }
}

namespace Ninject.Syntax
{
    using Ninject.Activation;
    using Ninject.Planning.Bindings;

    public interface IBindingOnSyntax<T>
    {
        IBindingOnSyntax<T> OnActivation(Action<T> action);

        IBindingOnSyntax<T> OnDeactivation(Action<T> action);
    }

    public interface IBindingInSyntax<T> : IBindingOnSyntax<T>
    {
        IBindingOnSyntax<T> InSingletonScope();

        IBindingOnSyntax<T> InTransientScope();
    }

    public interface IBindingToSyntax<T>
    {
        IBindingInSyntax<TImplementation> To<TImplementation>() where TImplementation : T;

        IBindingInSyntax<T> To(Type implementation);

        IBindingInSyntax<T> ToSelf();

        IBindingInSyntax<T> ToMethod(Func<IContext, T> method);

        IBindingInSyntax<TImplementation> ToConstant<TImplementation>(TImplementation value) where TImplementation : T;
    }

    public interface IBindingToSyntax<T1, T2>
    {
        IBindingInSyntax<TImplementation> To<TImplementation>() where TImplementation : T1, T2;

        IBindingInSyntax<TImplementation> ToConstant<TImplementation>(TImplementation value) where TImplementation : T1, T2;
    }

    internal class BindingBuilder<T> : IBindingToSyntax<T>, IBindingInSyntax<T>
    {
        private readonly IKernel _kernel;
        private readonly BindingConfiguration _configuration;

        public BindingBuilder(IKernel kernel, BindingConfiguration configuration)
        {
            _kernel = kernel;
            _configuration = configuration;
        }

        public IBindingInSyntax<TImplementation> To<TImplementation>() where TImplementation : T
        {
            _configuration.Implementation = typeof(TImplementation);
            return new BindingBuilder<TImplementation>(_kernel, _configuration);
        }

        public IBindingInSyntax<T> To(Type implementation)
        {
            _configuration.Implementation = implementation;
            return this;
        }

        public IBindingInSyntax<T> ToSelf()
        {
            _configuration.Implementation = typeof(T);
            return this;
        }

        public IBindingInSyntax<T> ToMethod(Func<IContext, T> method)
        {
            _configuration.Method = context => method(context);
            return this;
        }

        /// <summary>
        /// ToConstant marks the value as a constant but leaves IsSingleton unset, so without
        /// InSingletonScope the activation callbacks run again on every Get and the kernel does not
        /// deactivate the value on Dispose; Ninject puts a constant binding in singleton scope by
        /// itself.
        /// </summary>
        public IBindingInSyntax<TImplementation> ToConstant<TImplementation>(TImplementation value) where TImplementation : T
        {
            _configuration.HasConstant = true;
            _configuration.Constant = value;
            return new BindingBuilder<TImplementation>(_kernel, _configuration);
        }

        public IBindingOnSyntax<T> InSingletonScope()
        {
            _configuration.IsSingleton = true;
            return this;
        }

        public IBindingOnSyntax<T> InTransientScope()
        {
            _configuration.IsSingleton = false;
            return this;
        }

        public IBindingOnSyntax<T> OnActivation(Action<T> action)
        {
            _configuration.Activations.Add(instance => action((T)instance));
            return this;
        }

        public IBindingOnSyntax<T> OnDeactivation(Action<T> action)
        {
            _configuration.Deactivations.Add(instance => action((T)instance));
            return this;
        }
    }

    internal class BindingBuilder<T1, T2> : IBindingToSyntax<T1, T2>
    {
        private readonly IKernel _kernel;
        private readonly BindingConfiguration _configuration;

        public BindingBuilder(IKernel kernel, BindingConfiguration configuration)
        {
            _kernel = kernel;
            _configuration = configuration;
        }

        public IBindingInSyntax<TImplementation> To<TImplementation>() where TImplementation : T1, T2
        {
            _configuration.Implementation = typeof(TImplementation);
            return new BindingBuilder<TImplementation>(_kernel, _configuration);
        }

        /// <summary>
        /// Like the one-service ToConstant above, this sets no singleton scope.
        /// </summary>
        public IBindingInSyntax<TImplementation> ToConstant<TImplementation>(TImplementation value) where TImplementation : T1, T2
        {
            _configuration.HasConstant = true;
            _configuration.Constant = value;
            return new BindingBuilder<TImplementation>(_kernel, _configuration);
        }
    }
}
