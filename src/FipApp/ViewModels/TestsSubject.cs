/*
 * Adds an Initialize step to the tests subject that sets up its tests.
 */
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserPreferences;

namespace FipApp.ViewModels
{
    class CmaxTestsSubject : TestsSubject
    {
        public CmaxTestsSubject
        (
            FipTestFactory testFactory,
            IdentificationProxy identificationProxy,
            UserPreferencesModel userPreferences,
            IFileService fileService,
            IdentificationService identificationService,
            MeasureInfoProxy measureInfo
        )
            : base(testFactory, identificationProxy, userPreferences, fileService, identificationService, measureInfo)
        { }

        public virtual void Initialize()
        {
            // Passes the results of two TestFactory.GeTest<NextFipTest>() calls and true to
            // ChangeTests; nothing is set up until Initialize is called.
            ChangeTests(TestFactory.GeTest<NextFipTest>(), TestFactory.GeTest<NextFipTest>(), true);
        }
    }
}
