using System;
using Ralsanex.Fip.Models.Measures;

namespace Ralsanex.Fip.ViewModels
{
    /// <summary>
    /// Describes a subject whose modifications are observed
    /// </summary>
    public interface ISubject<TObserver, TModifications> where TObserver : IObserver<TModifications>
    {
        /// <summary>
        /// The where clause ties this type to the one observers' SubjectChange accepts, so both
        /// sides agree on TModifications.
        /// </summary>
        TModifications CurrentModification { get; }

        /// <summary>
        /// Register an observer with this subject
        /// </summary>
        void RegisterObserver(TObserver observer);

        /// <summary>
        /// Unregister the given observer from this subject
        /// </summary>
        void UnregisterObserver(TObserver observer);
    }
}
