using System.Collections.Generic;

namespace Ralsanex.Fip.Resources.Common
{
	/// <summary>
	/// Hands out arrays of an exact length and takes them back to hand them out again,
	/// so that large buffers are not allocated again for every transfer.
	/// </summary>
	internal class ReusableArrayFactory<T>
	{
		private readonly object _syncRoot = new object();
		private readonly Dictionary<int, Stack<T[]>> _freeArrays = new Dictionary<int, Stack<T[]>>();

		public T[] GetArray(int length)
		{
			lock (_syncRoot)
			{
				Stack<T[]> free;
				if (_freeArrays.TryGetValue(length, out free) && free.Count > 0)
				{
					return free.Pop();
				}
			}
			return new T[length];
		}

		public void ReleaseArray(T[] array)
		{
			if (array == null)
			{
				return;
			}

			System.Array.Clear(array, 0, array.Length);
			lock (_syncRoot)
			{
				Stack<T[]> free;
				if (!_freeArrays.TryGetValue(array.Length, out free))
				{
					free = new Stack<T[]>();
					_freeArrays.Add(array.Length, free);
				}
				free.Push(array);
			}
		}
	}
}
