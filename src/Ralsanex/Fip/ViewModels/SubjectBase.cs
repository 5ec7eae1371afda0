/*
 * Provides two observer-pattern subject bases: one built on NotifierObject, and one on
 * Mvvm.BaseViewModel. Each keeps its observers in an ObserversContainer and broadcasts
 * modifications through CallRegistredObservers. They differ on registration. SubjectBase
 * immediately sends CurrentModification to a new observer. SubjectBaseViewModel does not, so its
 * observers receive nothing until the next broadcast.
 */
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels
{
	public abstract class SubjectBase<TObserver, TModifications> : NotifierObject, ISubject<TObserver, TModifications> where TObserver : IObserver<TModifications>
	{
		protected readonly ObserversContainer<TObserver, TModifications> Observers;
		public abstract TModifications CurrentModification { get; }

		protected SubjectBase()
		{
			Observers = new ObserversContainer<TObserver, TModifications>();
		}

		public virtual void RegisterObserver(TObserver observer)
		{
			// The current state is pushed before the observer is stored. Re-registering an already
			// registered observer still calls SubjectChange, even though the container keeps one
			// entry.
			observer.SubjectChange(CurrentModification);
			Observers.RegisterObserver(observer);
		}

		public virtual void UnregisterObserver(TObserver observer)
		{
			Observers.UnregisterObserver(observer);
		}

		protected virtual void CallRegistredObservers(TModifications modifications)
		{
			Observers.CallRegistredObservers(modifications);
		}
	}

	public abstract class SubjectBaseViewModel<TObserver, TModifications> : Mvvm.BaseViewModel, ISubject<TObserver, TModifications> where TObserver : IObserver<TModifications>
	{
		private readonly ObserversContainer<TObserver, TModifications> _observers;
		public abstract TModifications CurrentModification { get; }

		protected SubjectBaseViewModel()
		{
			_observers = new ObserversContainer<TObserver, TModifications>();
		}

		public virtual void RegisterObserver(TObserver observer)
		{
			_observers.RegisterObserver(observer);
		}

		public virtual void UnregisterObserver(TObserver observer)
		{
			_observers.UnregisterObserver(observer);
		}

		protected void CallRegistredObservers(TModifications modifications)
		{
			_observers.CallRegistredObservers(modifications);
		}
	}
}
