/*
 * Keeps a list of observers without duplicates and runs an action on each one. The two-parameter
 * form uses this to pass a modification to every observer's SubjectChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralsanex.Fip.ViewModels
{
	public class ObserversContainer<TObserver, TModifications> : ObserversContainer<TObserver> where TObserver : IObserver<TModifications>
	{
		public void CallRegistredObservers(TModifications modifications)
		{
			DoActionOnRegistredObservers(obs => obs.SubjectChange(modifications));
		}
	}

	public class ObserversContainer<TObserver>
	{
		private readonly List<TObserver> _observers;

		public ObserversContainer()
		{
			_observers = new List<TObserver>();
		}

		public void RegisterObserver(TObserver observer)
		{
			// Duplicate detection uses the observer type's default equality, so registering the
			// same observer twice keeps one entry.
			if (!_observers.Contains(observer))
			{
				_observers.Add(observer);
			}
		}

		public void UnregisterObserver(TObserver observer)
		{
			if (_observers.Contains(observer))
			{
				_observers.Remove(observer);
			}
		}

		public void DoActionOnRegistredObservers(Action<TObserver> action)
		{
			// The loop iterates over a snapshot, so observers may register or unregister during a
			// callback without breaking the loop. Such changes apply from the next call.
			var list = _observers.ToArray();

			foreach(TObserver observer in list)
			{
				action(observer);
			}
		}
	}
}
