/*
 * Collects per-slot overrides as Type objects: each Add method stores typeof(T) for one slot, and
 * a generic constraint ties T to that slot's interface or base type. Calling an Add method again
 * replaces the earlier type, and a slot that is never set stays null. Nothing here creates
 * instances; UseReadonlyIdentificationFields is a plain flag kept alongside the types.
 */
using System;
using Ralsanex.Fip.Models.Services;

namespace Ralsanex.Fip.Models
{
    public class BindingOverrides
    {
        /// <summary>
        /// Each Type property has a private setter, so it can only be filled through its Add method
        /// and always satisfies that method's constraint.
        /// </summary>
        public Type UserMessageHandler { get; private set; }

        public Type PreferencesRepository { get; private set; }

        public Type FileSelector { get; private set; }

        public Type AutoConnectActivator { get; private set; }

        public Type Autonaming { get; private set; }

        public Type SettingsService { get; private set; }

        public Type Analytics { get; private set; }

        public bool UseReadonlyIdentificationFields { get; set; }

        public void AddUserMessageHandler<T>()
            where T : UserMessages.IUserMessageHandler
        {
            UserMessageHandler = typeof (T);
        }

        public void AddPreferencesRepository<T>()
            where T : UserPreferences.IPreferencesRepository
        {
            PreferencesRepository = typeof (T);
        }

        public void AddFileSelector<T>()
            where T : Files.IFileSelector
        {
            FileSelector = typeof (T);
        }

        public void AddAutoConnectActivator<T>()
            where T : Fip.AutoConnectActivator
        {
            AutoConnectActivator = typeof (T);
        }

        public void AddAutonaming<T>()
            where T : Identifications.IAutonaming
        {
            Autonaming = typeof (T);
        }

        public void AddAnalytics<T>()
            where T : Analytics.IAnalyticsTracker
        {
            Analytics = typeof (T);
        }

        public void AddSettingsService<T>()
            where T : ISettingsService
        {
            SettingsService = typeof(T);
        }
    }
}
