/*
 * Dependency container contract for resolving instances and binding types. Bindings map a type to
 * a concrete type, a factory function, a fixed instance or itself, with singleton variants. Rebind
 * methods take the same forms as the bind methods. IsBound checks a type and UnBind removes one.
 * It extends IDisposable, so whoever owns a container can dispose it.
 */
using System;
using System.Collections.Generic;

namespace Ralsanex.Mvvm
{
    public interface IIoc : IDisposable
    {
        T Get<T>();

        /// <summary>
        /// Takes a single named argument.
        /// </summary>
        T Get<T>(string argumentName, object argumentValue);

        /// <summary>
        /// Takes several named arguments keyed by name.
        /// </summary>
        T Get<T>(Dictionary<string, object> arguments);

        object Get(Type type);

        T Get<T>(Type type);

        void UnBind<T>();

        /// <summary>
        /// The constraint ensures the concrete type can stand in for T.
        /// </summary>
        void Bind<T, TConcrete>() where TConcrete : T;

        void Bind<T>(Func<T> func);

        void BindToSelf<T>();

        void BindType<T>(Type type);

        void BindToSelfAsSingleton<T>();

        void BindToSelfAsSingleton<T>(Action<IIoc, T> onActivate);

        /// <summary>
        /// Takes callbacks that receive the container and the instance.
        /// </summary>
        void BindToSelfAsSingleton<T>(Action<IIoc,T> onActivate, Action<IIoc,T> onDeactivate);

        void BindTypeAsSingleton<T>(Type type);

        void BindAsSingletonWithType<T>(Type type);

        void BindTypeAsSingleton<T>(Func<T> func);

        void BindAsSingleton<T, TConcrete>() where TConcrete : T;

        /// <summary>
        /// Takes exactly three types.
        /// </summary>
        void BindManyAsSingleton(Type type1, Type type2, Type type3);

        /// <summary>
        /// The deactivate callback is optional and defaults to null.
        /// </summary>
        void BindAsSingleton<T, TConcrete>(Action<IIoc, TConcrete> onActivate, Action<IIoc,TConcrete> onDeactivate = null) where TConcrete : T;

        void RebindToSelf<T>();

        void Rebind<T>(Func<T> func);

        void ReBind<T, TConcrete>() where TConcrete : T;

        void RebindAsSingleton<T, TConcrete>() where TConcrete : T;

        void RebindAsSingleton<T, TConcrete>(TConcrete instance) where TConcrete : T;

        void RebindAsSingleton<T, TConcrete>(Action<IIoc, TConcrete> onActivate, Action<IIoc, TConcrete> onDeactivate = null) where TConcrete : T;

        void BindToInstanceAsSingleton<T1>(T1 instance);

        void BindToInstanceAsSingleton<T1,T2>(T2 instance) where T2 : T1;

        void RebindToInstanceAsSingleton<T1>(T1 instance);
        
        bool IsBound<T>();

        void BindToMethodToSelfAsSingleton<T>(object value);
    }
}
