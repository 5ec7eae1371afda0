/*
 * Adapts a connector measure made of several fibers. The fibers and the selected index live in
 * MeasureConnector. This object owns the OriginalMeasure multi-measure and disposes it when it is
 * replaced and in Dispose. ApplyIdentification folds per-fiber CmaxV2Measure data into
 * Identification. Changing the fiber arrangement rebuilds the connector info of OriginalMeasure,
 * and RefreshFibersFromArrangement regenerates the fiber list while carrying images over. When
 * Identification reports a new update count, non-legacy measures clear OriginalMeasure and mark
 * themselves dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ralsanex.Fip.Api.TestConfigurations;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Api.Measures;

namespace Ralsanex.Fip.Api.Measure
{
    internal class CmaxMicrometricMeasure : CmaxMeasureAppModel, ICmaxMicrometricMeasure
    {
        private FiberArrangement _fiberArrangement;

        public CmaxMicrometricMeasure(MeasureInfoBase measureInfo, bool alreadySaved) : base(measureInfo, alreadySaved) { }

        /// <summary>
        /// Scans the fibers in order. The software version comes from the first measure with a
        /// non-empty one, the inspection date from the first measure whose DateTime is not
        /// DateTime.MinValue, and the analysis date is the latest of all. Fibers without a
        /// CmaxV2Measure are skipped; if none has one, both dates stay at DateTime.MinValue and the
        /// version stays empty.
        /// </summary>
        public void ApplyIdentification()
        {
            // new DateTime(1, 1, 1) equals DateTime.MinValue, which the inspection-date check
            // below relies on.
            DateTime lastAnalysisDateTime = new DateTime(1, 1, 1);
            DateTime measureDateTime = new DateTime(1, 1, 1);
            string analysisSoftVersion = string.Empty;
            foreach (var fiber in Fibers)
            {
                if (fiber.CmaxV2Measure is CmaxV2Measure cmaxV2Measure)
                {
                    if (String.IsNullOrEmpty(analysisSoftVersion))
                    {
                        analysisSoftVersion = cmaxV2Measure.AnalysisSoftwareVersion;
                    }

                    if (cmaxV2Measure.AnalysisDate > lastAnalysisDateTime)
                    {
                        lastAnalysisDateTime = cmaxV2Measure.AnalysisDate;
                    }

                    if (DateTime.MinValue == measureDateTime)
                    {
                        measureDateTime = cmaxV2Measure.DateTime;
                    }
                }
            }
            Identification.InspectionDate = measureDateTime;
            Identification.AnalysisDate = lastAnalysisDateTime;
            Identification.AnalysisSoftwareVersion = analysisSoftVersion;
        }

        public CmaxV2MultiMeasures OriginalMeasure { get; private set; }
        public override bool HasOriginalMeasure => OriginalMeasure != null;

        public override byte[] GetPreviewDrawableBytes() => null;

        public override bool HasOpmMeasure => false;

        public bool IsLegacy => MeasureConnector.TestConfig.IsLegacyMicrometric;

        public int SelectedFiberIndex
        {
            get => MeasureConnector.SelectedFiberIndex;
            set => MeasureConnector.SelectedFiberIndex = value;
        }

        /// <summary>
        /// Returns a new list on each read, so adding or removing items does not change
        /// MeasureConnector.Fibers, while the MpoFiber objects themselves are shared.
        /// </summary>
        public List<MpoFiber> Fibers => new List<MpoFiber>(MeasureConnector.Fibers);

        public FiberArrangement FiberArrangement
        {
            get => _fiberArrangement;
            set
            {
                // Skips the rebuild only when the arrangement is unchanged and connector info
                // already exists; otherwise the field is set first and OriginalMeasure gets fresh
                // connector info from the arrangement.
                if (_fiberArrangement == value && OriginalMeasure.Connector != null)
                {
                    return;
                }
                _fiberArrangement = value;
                OriginalMeasure.Connector = value.CreateConnectorInfo();
            }
        }

        /// <summary>
        /// Takes ownership of the new multi-measure and disposes the previous one, so callers must
        /// not keep using the old instance.
        /// </summary>
        public void UpdateOriginalMeasure(CmaxV2MultiMeasures originalMeasure)
        {
            OriginalMeasure?.Dispose();
            OriginalMeasure = originalMeasure;
        }

        public void RefreshOriginalMeasure()
        {
            // Marks the measure dirty and empties both lists so the measures get built again;
            // OriginalMeasure must be set before this is called.
            _isDirty = true;
            OriginalMeasure.Measures.Clear();
            OriginalMeasure.MeasuresInfo.Clear();
        }

        private void BindToIdentification()
        {
            Identification.PropertyChanged += OnIdentificationPropertyChanged;
            RefreshMeasuresIdentification();
        }

        private void UnbindFromIdentification()
        {
            Identification.PropertyChanged -= OnIdentificationPropertyChanged;
        }

        /// <summary>
        /// Reacts only to the update-count property, so ordinary field edits on Identification do
        /// not each clear the measure.
        /// </summary>
        private void OnIdentificationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == BaseIdentification.PropertyUpdateCount)
            {
                RefreshMeasuresIdentification();
            }
        }

        private void RefreshMeasuresIdentification()
        {
            if (IsLegacy)
            {
                return; //nothing to do
            }

            RefreshOriginalMeasure();
        }

        /// <summary>
        /// Setting FiberArrangement first also refreshes the connector info. A fresh grid is then
        /// built line by line with numbers running on across lines: 2 lines of 12 give FiberNumber
        /// 1 to 24, with FiberLine 1 for fibers 1 to 12. Capture and result images are copied from
        /// the current fiber with the same number, and the connector list is cleared before the new
        /// one is handed over.
        /// </summary>
        public void RefreshFibersFromArrangement(FiberArrangement newArrangement)
        {
            FiberArrangement = newArrangement;
            var linesCount = FiberArrangement.GetLinesCount();
            var fibersPerLine = FiberArrangement.GetFibersPerLine();
            var excludedFibersIndexes = FiberArrangement.GetExcludedIndexes();

            var fibers = new List<MpoFiber>();
            int fiberNumber = 1;
            for (int fiberLine = 0; fiberLine < linesCount; fiberLine++)
            {
                for (int fiberPosition = 0; fiberPosition < fibersPerLine; fiberPosition++)
                {
                    fibers.Add(new MpoFiber() { FiberLine = fiberLine + 1, FiberNumber = fiberNumber++, State = FiberState.None });
                }
            }

            var currentFibers = Fibers;
            if (currentFibers != null)
            {
                foreach (var currentFiber in fibers)
                {
                    var fiberCopy = currentFibers.FirstOrDefault(x => x.FiberNumber == currentFiber.FiberNumber);
                    if (fiberCopy != null)
                    {
                        currentFiber.ImageCapture = fiberCopy.ImageCapture;
                        currentFiber.ImageResult = fiberCopy.ImageResult;
                        if (excludedFibersIndexes.Contains(currentFiber.FiberNumber))
                        {
                            currentFiber.State = FiberState.None;
                        }
                    }
                }
            }
            MeasureConnector.Fibers.ClearFibers();
            MeasureConnector.UpdateFibers(fibers);
        }

        /// <summary>
        /// Clearing OriginalMeasure after disposing it makes HasOriginalMeasure false and keeps a
        /// second Dispose from disposing it again; the Identification handler is removed before
        /// base disposal.
        /// </summary>
        public override void Dispose()
        {
            if (OriginalMeasure != null)
            {
                OriginalMeasure.Dispose();
                OriginalMeasure = null;
            }
            if (Identification != null)
            {
                UnbindFromIdentification();
            }

            base.Dispose();
        }
    }
}
