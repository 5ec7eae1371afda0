/*
 * Follows the current FipTest published by a TestsSubject and keeps a property-change subscription
 * on it. Initialize stores the callbacks first and then registers with TestsSubject, so any
 * SubjectChange raised during registration already sees them. Dispose unsubscribes from the test
 * and unregisters from the subject.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels
{
	public class TestsBinder : Binder<FipTest>, ITestsObserver
	{
		public delegate void OnSubjectChange(FipTest oldTest, FipTest newTest);

		private DelegateOnPropertyChanged _onPropertyChanged;
		private OnSubjectChange _onSubjectChange;

		public TestsSubject TestsSubject { get; private set; }
		public FipTest CurrentTest { get { return TypedSource; } }

		public TestsBinder(TestsSubject testsSubject)
		{
			TestsSubject = testsSubject;
		}


		public void Initialize(DelegateOnPropertyChanged onPropertyChanged, OnSubjectChange onSubjectChange)
		{
			_onPropertyChanged = onPropertyChanged;
			_onSubjectChange = onSubjectChange;
			TestsSubject.RegisterObserver(this);
		}

		public void Initialize(OnSubjectChange onSubjectChange)
		{
			Initialize(null, onSubjectChange);
		}

		public void Initialize(DelegateOnPropertyChanged onPropertyChanged)
		{
			Initialize(onPropertyChanged, null);
		}

		/// <summary>
		/// TypedSource is read before Subscribe runs. It is then passed as the old test alongside
		/// the new source. A null onPropertyChanged from the single-callback Initialize is passed
		/// through to Subscribe.
		/// </summary>
		public void SubjectChange(FipTest source)
		{
			FipTest oldTest = TypedSource;
			Subscribe(source, _onPropertyChanged);
			if (_onSubjectChange != null)
				_onSubjectChange(oldTest, source);
		}

		public void Dispose()
		{
			Unsubscribe();
			TestsSubject.UnregisterObserver(this);
		}

	}
}
