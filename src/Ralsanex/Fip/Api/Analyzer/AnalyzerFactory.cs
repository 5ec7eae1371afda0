/*
 * Routes a capture command to the analyzer that fits its connector. Single-fiber connectors (ST,
 * LC, SC) get a new single-fiber capture pipeline built over the Wi-Fi accessor. Multi-fiber
 * connectors (MPO12, MPO12Straight, MultiFiberTransceiver) get the multi-fiber analyzer resolved
 * from the container. Subclasses register their types in BindTypes, which the constructor calls
 * before any resolution. A static helper maps the same connector choice, plus the section index
 * for multi-fiber connectors, to a command type.
 */
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Fip.Serialization;
using Ralsanex.Mvvm;
using System;

namespace Ralsanex.Fip.Api.Analyzer
{
    internal abstract class AnalyzerFactory : Factory
    {
        /// <summary>
        /// BindTypes is a virtual call made from the base constructor, so a subclass override runs
        /// before the subclass's own constructor body and cannot rely on fields that body sets.
        /// </summary>
        protected AnalyzerFactory(IIoc kernel) : base(kernel)
        {
            BindTypes();
        }

        public void CaptureOrAnalyze(CaptureCommandValue commandValue, DrawingImage captureImage = null)
        {
            // A missing test config falls back to ST, so the command takes the single-fiber route;
            // GetCaptureCommandType likewise returns SfCommand in that case.
            var config = commandValue.Parameters.TestConfig;
            var connector = ConnectorType.ST;
            if (config != null)
                connector = config.Connector;

            GetAnalyzerBase(commandValue.AnalysisProvider, connector)
                .CaptureOrAnalyze(commandValue, captureImage);
        }

        protected virtual AnalyzerBase GetAnalyzerBase(AnalysisProviderBase analysisProvider, ConnectorType connector)
        {
            switch (connector)
            {
                case ConnectorType.ST:
                case ConnectorType.LC:
                case ConnectorType.SC:
                    return GetSfAnalyzerBase(analysisProvider);

                case ConnectorType.MPO12:
                case ConnectorType.MPO12Straight:
                case ConnectorType.MultiFiberTransceiver:
                    return GetMfAnalyzerBase(analysisProvider);
            }
            // Connector values not listed above give no analyzer.
            return null;
        }

        protected virtual CaptureAnalyzePipeline GetSfAnalyzerBase(AnalysisProviderBase analysisProvider)
        {
            return new SfCaptureAnalyzePipeline(Get<WiFiMeasureAndImageAccessor>());
        }

        protected virtual MfAnalyzerBase GetMfAnalyzerBase(AnalysisProviderBase analysisProvider)
        {
            return Get<MfAnalyzerBase>();
        }

        protected abstract void BindTypes();
        protected abstract void UnbindTypes();

        public static CommandType GetCaptureCommandType(CaptureCommandValue commandValue)
        {
            var parameters = commandValue.Parameters;
            var test = parameters.TestConfig;
            if (test == null)
                return CommandType.SfCommand;

            var connector = test.Connector;
            switch (connector)
            {
                case ConnectorType.ST:
                case ConnectorType.LC:
                case ConnectorType.SC:
                    return CommandType.SfCommand;
                case ConnectorType.MPO12:
                case ConnectorType.MPO12Straight:
                case ConnectorType.MultiFiberTransceiver:
                    // Index 0, 1 and 2 select the left, middle and right MPO section; any other
                    // index falls through to the exception below, as does any connector not
                    // listed.
                    if (parameters.Index == 0)
                        return CommandType.LeftMpoCommand;
                    if (parameters.Index == 1)
                        return CommandType.MiddleMpoCommand;
                    if (parameters.Index == 2)
                        return CommandType.RightMpoCommand;
                    break;

            }
            throw new ArgumentOutOfRangeException();
        }
    }
}
