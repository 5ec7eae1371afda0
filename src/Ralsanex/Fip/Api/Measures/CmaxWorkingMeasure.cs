/*
 * Working measure used while a capture is in progress or reloaded from a saved state. It carries
 * the measure info and the full set of test configurations, but has no result, preview bytes,
 * original measure or OPM measure. The public constructor loads every configuration from the
 * factory and takes the next identification from the proxy. Create instead picks saved or live
 * measure info from the completed flag and leaves the identification unset.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Results;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.Identifications;

namespace Ralsanex.Fip.Api.Measures
{
    public class CmaxWorkingMeasure : CmaxMeasureAppModel, IWorkingMeasure
    {
        #region Consturctor

        public CmaxWorkingMeasure(IMeasureInfo measureInfo, ITestConfigurationsFactory testConfigurationsFactory, IdentificationProxy identificationProxy)
            : this(measureInfo, testConfigurationsFactory.GetAllTestConfigurations())
        {
            this.Identification = identificationProxy.NextIdentification;
        }

        private CmaxWorkingMeasure(IMeasureInfo measureInfo, TestConfigurationsBase testConfigurations)
            : base(measureInfo, testConfigurations, false)
        {
            this.TestConfigurations = testConfigurations;
        }

        #endregion

        #region Override Methods

        public override MeasureResult GetMeasureResult()
        {
            return null;
        }

        public override bool HasOriginalMeasure => false;

        public override byte[] GetPreviewDrawableBytes()
        {
            return null;
        }

        public override bool HasOpmMeasure => false;

        #endregion

        #region IWorkingMeasure Interface Implementation

        /// <summary>
        /// Converts the nullable result with AsCompletionStatus and pushes the status to the
        /// measure info's connector.
        /// </summary>
        public void SetResult(bool? result)
        {
            this.MeasureInfo.Connector.UpdateStatus(result.AsCompletionStatus());
        }

        #endregion

        #region Factory Method

        public static CmaxWorkingMeasure Create(TestConfigurationsBase testConfigurations, bool completed)
        {
            if (completed)
            {
                return new CmaxWorkingMeasure(new SavedMeasureInfo(), testConfigurations);
            }

            return new CmaxWorkingMeasure(new FipMeasureInfo(), testConfigurations);
        }

        #endregion
    }
}
