/*
 * Adapts a Ninject kernel to the IIoc container interface. Resolve calls forward to the kernel,
 * optionally passing constructor arguments by name, and the bind methods register transient,
 * singleton or constant bindings with optional activation and deactivation hooks. Rebind variants
 * replace any existing binding for the service instead of adding one. BindInSingleScope adds a
 * scope in which each resolution disposes the instance previously handed out for that type and
 * returns a new one, tracking the last instance per type in a dictionary. Dispose releases the
 * kernel at most once.
 */
using Ralsanex.Mvvm;
using Ninject;
using System;
using System.Collections.Generic;
using Ninject.Parameters;
using System.Linq;

namespace Ralsanex.Fip.Api.Framework
{
    class IocNinject : IIoc, IDisposable
    {
        #region Fields

        /// <summary>
        /// Last instance handed out for each type registered through BindInSingleScope; it is
        /// disposed when the next instance of that type is resolved.
        /// </summary>
        private readonly Dictionary<Type, IDisposable> _disposables = new Dictionary<Type, IDisposable>();
        private readonly IKernel _kernel;
        private bool _currentlyDisposing;

        #endregion

        #region Constructor

        public IocNinject(IKernel kernel)
        {
            this._kernel = kernel;
        }

        public void Dispose()
        {
            if (!this._kernel.IsDisposed && !this._currentlyDisposing)
            {
                // The flag is set before the kernel is disposed, so a call to Dispose that arrives
                // while the kernel is still disposing returns without disposing it a second time.
                this._currentlyDisposing = true;
                this._kernel.Dispose();
            }
        }

        #endregion

        #region IContainer Implementation

        public T Get<T>()
        {
            return this._kernel.Get<T>();
        }

        public object Get(Type type)
        {
            return this._kernel.Get(type);
        }

        /// <summary>
        /// Casts the untyped resolution to T, so an InvalidCastException results when the resolved
        /// object is not a T.
        /// </summary>
        public T Get<T>(Type type)
        {
            return (T)this.Get(type);
        }

        public T Get<T>(string argumentName, object argumentValue)
        {
            return this._kernel.Get<T>(new ConstructorArgument(argumentName, argumentValue));
        }

        public T Get<T>(Dictionary<string, object> arguments)
        {
            // Each dictionary entry becomes a constructor argument matched by parameter name; for
            // example {"path": "a"} supplies "a" to a constructor parameter named path.
            var paramenters = arguments.Select(kvp => new ConstructorArgument(kvp.Key, kvp.Value)).Cast<IParameter>().ToArray();
            return this._kernel.Get<T>(paramenters);
        }

        #endregion

        #region Binding

        public void UnBind<T>()
        {
            // Checking first makes unbinding a type that has no binding a no-op.
            if (this.IsBinded<T>())
            {
                this._kernel.Unbind<T>();
            }
        }

        public void Bind<T1, T2>() where T2 : T1
        {
            this._kernel.Bind<T1, T2>().To<T2>().InTransientScope();
        }

        public void Bind<T>(Func<T> func)
        {
            // The factory ignores the Ninject context and, because the scope is transient, is
            // invoked on every resolution.
            this._kernel.Bind<T>().ToMethod(ioc => func()).InTransientScope();
        }

        public void BindToSelf<T>()
        {
            this._kernel.Bind<T>().ToSelf().InTransientScope();
        }

        public void BindType<T>(Type type)
        {
            this._kernel.Bind<T>().To(type).InTransientScope();
        }

        public void BindToSelfAsSingleton<T>()
        {
            this._kernel.Bind<T>().ToSelf().InSingletonScope();
        }

        public void BindTypeAsSingleton<T>(Type type)
        {
            this._kernel.Bind<T>().To(type).InSingletonScope();
        }

        public void BindTypeAsSingleton<T>(Func<T> func)
        {
            // In singleton scope the factory runs only on the first resolution, and its result is
            // reused afterwards.
            this._kernel.Bind<T>().ToMethod(ioc => func()).InSingletonScope();
        }

        public void BindToSelfAsSingleton<T>(Action<IIoc, T> onActivate)
        {
            this._kernel.Bind<T>().ToSelf().InSingletonScope().OnActivation(vm => onActivate(this, vm));
        }

        public void BindToSelfAsSingleton<T>(Action<IIoc, T> onActivate, Action<IIoc, T> onDeactivate)
        {
            // A null deactivation hook is replaced by a no-op so the deactivation lambda can
            // always call it.
            onDeactivate = onDeactivate ?? ((c, o) => { });
            this._kernel.Bind<T>().ToSelf().InSingletonScope().OnActivation(vm => onActivate(this, vm)).OnDeactivation(vm => onDeactivate(this, vm));
        }

        public void BindAsSingleton<T1, T2>() where T2 : T1
        {
            this._kernel.Bind<T1>().To<T2>().InSingletonScope();
        }

        public void BindAsSingleton<T1, T2>(Action<IIoc, T2> onActivate, Action<IIoc, T2> onDeactivate) where T2 : T1
        {
            onDeactivate = onDeactivate ?? ((c, o) => { });
            this._kernel.Bind<T1>().To<T2>().InSingletonScope().OnActivation(vm => onActivate(this, vm)).OnDeactivation(vm => onDeactivate(this, vm));
        }

        public void RebindToSelf<T>()
        {
            this._kernel.Rebind<T>().ToSelf().InTransientScope();
        }

        public void Rebind<T>(Func<T> func)
        {
            this._kernel.Rebind<T>().ToMethod(ioc => func()).InTransientScope();
        }

        public void ReBind<T1, T2>() where T2 : T1
        {
            this._kernel.Rebind<T1, T2>().To<T2>().InTransientScope();
        }

        public void RebindAsSingleton<T1, T2>() where T2 : T1
        {
            this._kernel.Rebind<T1>().To<T2>().InSingletonScope();
        }

        public void RebindAsSingleton<T1, T2>(T2 instance) where T2 : T1
        {
            this._kernel.Rebind<T1>().ToConstant(instance).InSingletonScope();
        }

        public void RebindAsSingleton<T1, T2>(Action<IIoc, T2> onActivate, Action<IIoc, T2> onDeactivate) where T2 : T1
        {
            onDeactivate = onDeactivate ?? ((c, o) => { });
            this._kernel.Rebind<T1>().To<T2>().InSingletonScope().OnActivation(vm => onActivate(this, vm)).OnDeactivation(vm => onDeactivate(this, vm));
        }

        public void BindToInstanceAsSingleton<T1>(T1 instance)
        {
            this._kernel.Bind<T1>().ToConstant(instance).InSingletonScope();
        }

        public void BindToInstanceAsSingleton<T1, T2>(T2 instance) where T2 : T1
        {
            this._kernel.Bind<T1, T2>().ToConstant(instance).InSingletonScope();
        }

        public void RebindToInstanceAsSingleton<T1>(T1 instance)
        {
            this._kernel.Rebind<T1>().ToConstant(instance).InSingletonScope();
        }

        public bool IsBinded<T>()
        {
            return this._kernel.GetBindings(typeof(T)).Any();
        }

        #endregion

        #region Specific Methods

        public void BindInSingleScope<T>() where T : IDisposable
        {
            (this as IIoc).Bind(this.SingleScopeMethod<T>);
        }

        public void BindManyAsSingleton(Type type1, Type type2, Type type3)
        {
            // Adds a second singleton binding for the same service type3 alongside the one above,
            // rather than replacing it.
            this._kernel.Bind(type3).To(type1).InSingletonScope();
            this._kernel.Bind(type3).To(type2).InSingletonScope();
        }

        /// <summary>
        /// Resolution path for BindInSingleScope. It disposes the instance returned previously for
        /// T, temporarily rebinds T to itself to build a fresh instance through the kernel, then
        /// rebinds T back to this method so the next resolution repeats the cycle. Without the
        /// final rebind, later resolutions would use the plain self binding and the previous
        /// instance would no longer be disposed.
        /// </summary>
        private T SingleScopeMethod<T>() where T : IDisposable
        {
            Type serviceType = typeof(T);

            IDisposable current;
            if (this._disposables.TryGetValue(serviceType, out current))
            {
                current.Dispose();
            }

            (this as IIoc).RebindToSelf<T>();
            T instance = (this as IIoc).Get<T>();
            (this as IIoc).Rebind(this.SingleScopeMethod<T>);
            // Remembers the new instance so the next call can dispose it.
            this._disposables[serviceType] = instance;

            return instance;
        }

        public void BindToMethodToSelfAsSingleton<T>(object value)
        {
            // The stored value is cast to T when first resolved and then reused, so a value of
            // another type fails at resolution rather than at binding time.
            this._kernel.Bind<T>().ToMethod(ctx => (T)value).InSingletonScope();
        }

        public void BindAsSingletonWithType<T>(Type type)
        {
            this._kernel.Bind<T>().To(type).InSingletonScope();
        }

        #endregion

        #region Exists

        /// <summary>
        /// Same check as IsBinded: true when the kernel holds at least one binding for T.
        /// </summary>
        public bool IsBound<T>()
        {
            return this._kernel.GetBindings(typeof(T)).Any();
        }

        #endregion
    }
}
