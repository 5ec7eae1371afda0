using System;
using System.Collections.Generic;

namespace Ralsanex.Fip.Resources.Common
{
	/// <summary>
	/// Hands out arrays and takes them back, so that an array released can serve again for the next request of the same length.
	/// </summary>
	/// <typeparam name="T">Type of the array items.</typeparam>
	public class ReusableArrayFactory<T>
	{
		private readonly Dictionary<int, Stack<T[]>> _released = new Dictionary<int, Stack<T[]>>();

		/// <summary>
		/// Gets an array of exactly <paramref name="length"/> items, cleared: a released one when there is one, else a new one.
		/// </summary>
		public T[] GetArray(int length)
		{
			// The stacks are shared between threads; a new array is allocated outside the lock.
			lock (_released)
			{
				Stack<T[]> arrays;
				if (_released.TryGetValue(length, out arrays) && arrays.Count > 0)
				{
					var array = arrays.Pop();
					// Released arrays still hold their old items.
					Array.Clear(array, 0, array.Length);
					return array;
				}
			}
			return new T[length];
		}

		/// <summary>
		/// Gives back an array got from <see cref="GetArray"/>; the caller no longer uses it.
		/// </summary>
		public void ReleaseArray(T[] array)
		{
			lock (_released)
			{
				Stack<T[]> arrays;
				// Reuse needs the exact length: a released array of 100 never serves a request of
				// 99.
				if (!_released.TryGetValue(array.Length, out arrays))
				{
					arrays = new Stack<T[]>();
					_released.Add(array.Length, arrays);
				}
				arrays.Push(array);
			}
		}
	}
}
