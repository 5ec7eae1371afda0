/*
 * Lists an enum type's members by reflecting over its public static fields, returning either their
 * names or their values as Enum objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace Ralsanex.Fip.ViewModels
{
	public static class EnumHelper
	{
		public static string[] GetNames(Type enumType)
		{
			return (from f in enumType.GetFields(BindingFlags.Public | BindingFlags.Static) select f.Name).ToArray();
		}

		public static Array GetValues(Type enumType)
		{
			List<Enum> values = new List<Enum>();
			foreach (FieldInfo f in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				// GetValue on a static field ignores its argument. The cast to Enum throws if
				// enumType has a public static field that is not an enum value.
				values.Add((Enum)f.GetValue(enumType));
			}

			return values.ToArray();
		}
	}
}
