// Stand-in for Xamarin.Forms.Platform.Android (the renderer registrar and the ExportRenderer attribute it reads), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Xamarin.Forms
{
    /// <summary>Names the renderer of an element type: [assembly: ExportRenderer(typeof(TheElement), typeof(TheRenderer))].</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type elementType, Type rendererType)
        {
            ElementType = elementType;
            RendererType = rendererType;
        }

        internal Type ElementType { get; }

        internal Type RendererType { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The renderer type of each element type, read from the ExportRenderer attributes of the loaded assemblies.</summary>
    internal static class Registrar
    {
        private static readonly Dictionary<Type, Type> Renderers = new Dictionary<Type, Type>();
        private static bool _registered;

        public static void RegisterAll()
        {
            lock (Renderers)
            {
                if (_registered)
                {
                    return;
                }

                _registered = true;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (ExportRendererAttribute attribute in assembly.GetCustomAttributes<ExportRendererAttribute>())
                    {
                        Renderers[attribute.ElementType] = attribute.RendererType;
                    }
                }
            }
        }

        /// <summary>The renderer registered for the element's type or its nearest base type; null when none is.</summary>
        public static Type GetRendererType(Type elementType)
        {
            RegisterAll();
            lock (Renderers)
            {
                for (Type type = elementType; type != null; type = type.BaseType)
                {
                    Type renderer;
                    if (Renderers.TryGetValue(type, out renderer))
                    {
                        return renderer;
                    }
                }
            }

            return null;
        }
    }
}
