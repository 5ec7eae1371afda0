/*
 * Groups the fibers and captured sections of one connector measurement and publishes changes
 * through property notifications. ChangeTestConfig reconfigures the Fibers table, rebuilds the
 * sections when needed and picks a selected fiber. UpdateStatus combines the completion status
 * with the polarity and continuity checks into GlobalResult. CopyAndClear moves the current
 * results into a read-only snapshot and resets this instance. TestConfig is read through Fibers,
 * so it stays null until the first configuration on an instance made with the parameterless
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

// ReSharper disable CheckNamespace
namespace Ralsanex.Fip.Models.Measures
{
    public class MeasureConnector : NotifierObject
    {
        /// <summary>
        /// These names are passed to ChangeProperty and OnPropertyChanged so that listeners can
        /// tell the updates apart.
        /// </summary>
        public static readonly string PropertySelectedFiberIndex = "SelectedFiberIndex";
        public static readonly string PropertySelectedSectionIndex = "SelectedSectionIndex";
        public static readonly string PropertyInAnalysisFiberIndex = "InAnalysisFiberIndex";
        public static readonly string PropertyCompletionStatus = "CompletionStatus";
        public static readonly string PropertyFiberUpdate = "FiberUpdate";
        public static readonly string PropertyFibersUpdate = "FibersUpdate";
        public static readonly string PropertyTestConfig = "TestConfig";
        private MpoResultCompletionStatus _completionStatus;
        private int _selectedFiberIndex;
        private int _selectedSectionIndex;
        private int _inAnalysisFiberIndex;
        /// <summary>
        /// FiberUpdate and FibersUpdate are counters. Only their changes matter, because each
        /// increment raises a notification.
        /// </summary>
        private int _fiberUpdate;
        private int _fiberMappingUpdate;
        /// <summary>
        /// Stays null until the first configuration. After that it holds whether polarity or
        /// continuity analysis was enabled, so a switch of that setting forces a flush.
        /// </summary>
        private bool? _polarityContinuityAnalysis;

        public Fibers Fibers { get; private set; }

        public List<MpoSection> Sections { get; private set; }

        /// <summary>
        /// Gets informations about the test configuration
        /// </summary>
        public ITestConfig TestConfig => Fibers.TestConfig;

        /// <summary>
        /// Do we need a high resolution ?
        /// </summary>
        public bool HighResolution { get; set; }

        /// <summary>
        /// Return the global pass fail for the connector
        /// </summary>
        public Verdict GlobalResult { get; private set; }

        /// <summary>
        /// Contains the connector image
        /// </summary>
        public ICmaxDrawable ConnectorImage { get; set; }

        /// <summary>
        /// Contains information on the polarity
        /// </summary>
        public Polarity Polarity { get; private set; }

        /// <summary>
        /// Contains information on the expected polarity
        /// </summary>
        public Polarity PolarityExpected { get; private set; }

        public MeasureConnector()
        {
            Fibers = new Fibers();
            Sections = new List<MpoSection>();
        }

        /// <summary>
        /// The snapshot gets a cloned configuration and copies of both lists. This instance's lists
        /// are then cleared without disposing anything, so the fibers and section images still
        /// belong to the snapshot. Reset then rebuilds fresh content from the current
        /// configuration.
        /// </summary>
        public MeasureConnector CopyAndClear()
        {
            var testConfig = TestConfig.CloneWithRepository();

            var connector = new MeasureConnector(
                Fibers.ToList(),
                testConfig,
                Sections.ToList(),
                CompletionStatus)
            {
                ConnectorImage = ConnectorImage,
                SelectedFiberIndex = SelectedFiberIndex,
                GlobalResult = GlobalResult,
                Polarity = Polarity,
                PolarityExpected = PolarityExpected,
                HighResolution = HighResolution
            };

            Fibers.ClearFibers();
            Sections.Clear();

            Reset();
            return connector;
        }

        /// <summary>
        /// After the chained constructor runs, the body replaces Fibers and Sections again and
        /// rebuilds empty sections from testConfig.
        /// </summary>
        public MeasureConnector(
            List<MpoFiber> fibers,
            ITestConfig testConfig,
            MpoResultCompletionStatus completionStatus)
            : this(fibers, testConfig, CreateSections(testConfig), completionStatus)
        {
            Fibers = new Fibers(fibers, testConfig);
            Sections = new List<MpoSection>();

            CreateSections(false);

            CheckSections();
        }

        public MeasureConnector(
            List<MpoFiber> fibers,
            ITestConfig testConfig,
            List<MpoSection> sections,
            MpoResultCompletionStatus completionStatus)
        {
            Fibers = new Fibers(fibers, testConfig);
            Sections = new List<MpoSection>();

            // Three-capture sections are taken in Index order 0, 1, 2, whatever order the caller's
            // list has.
            if (sections.Count > 1)
            {
                Sections.Add(sections.Find(x => x.Index == 0));
                Sections.Add(sections.Find(x => x.Index == 1));
                Sections.Add(sections.Find(x => x.Index == 2));
            }
            else
            {
                Sections.Add(sections[0]);
            }

            CheckSections();

            // CopyAndClear overwrites the GlobalResult computed here through its object
            // initializer.
            UpdateStatus(completionStatus);
        }

        private void CheckSections()
        {
        }

        public override void Dispose()
        {
            base.Dispose();

            Fibers.Dispose();
            if (ConnectorImage != null)
            {
                ConnectorImage.Dispose();
                ConnectorImage = null;
            }

            foreach (var section in Sections)
            {
                section.Dispose();
            }

            Sections.Clear();
        }

        public int SelectedFiberIndex
        {
            get { return _selectedFiberIndex; }
            set { ChangeProperty(PropertySelectedFiberIndex, value, ref _selectedFiberIndex); }
        }

        public int SelectedSectionIndex
        {
            get { return _selectedSectionIndex; }
            private set { ChangeProperty(PropertySelectedSectionIndex, value, ref _selectedSectionIndex); }
        }

        public int InAnalysisFiberIndex
        {
            get { return _inAnalysisFiberIndex; }
            set { ChangeProperty(PropertyInAnalysisFiberIndex, value, ref _inAnalysisFiberIndex); }
        }

        public int FiberUpdate
        {
            get { return _fiberUpdate; }
            private set { ChangeProperty(PropertyFiberUpdate, value, ref _fiberUpdate); }
        }

        public int FibersUpdate
        {
            get { return _fiberMappingUpdate; }
            private set { ChangeProperty(PropertyFibersUpdate, value, ref _fiberMappingUpdate); }
        }

        public MpoResultCompletionStatus CompletionStatus
        {
            get { return _completionStatus; }
            private set { ChangeProperty(PropertyCompletionStatus, value, ref _completionStatus); }
        }

        /// <summary>
        /// Without a configuration, only the completion status is cleared.
        /// </summary>
        public void Reset()
        {
            if (Fibers.TestConfig != null)
            {
                ChangeTestConfig(Fibers.TestConfig, true);
            }

            UpdateStatus(MpoResultCompletionStatus.None);
        }

        /// <summary>
        /// Change the test config, with the possibility of keeping past result
        /// </summary>
        /// <param name="testConfig"></param>
        /// <param name="isNewMeasure"></param>
        public void ChangeTestConfig(ITestConfig testConfig, bool isNewMeasure)
        {
            ChangeTestConfigInternal(testConfig, isNewMeasure);
        }

        /// <summary>
        /// connectorTypeChanged must be computed before Fibers.ChangeTestConfig, because TestConfig
        /// reads the configuration that call replaces. For example, if the old configuration had
        /// continuity analysis and the new one has none, the fibers are flushed even when the
        /// caller passed false. On the first call the stored flag is null, so no change is
        /// detected.
        /// </summary>
        private void ChangeTestConfigInternal(ITestConfig testConfig, bool flushFiberResult)
        {
            var polarityContinuityAnalysis = testConfig.HavePolarityOrContinuityAnalysis();
            var polarityContinuityAnalysisChanged = _polarityContinuityAnalysis != null
                                                    && _polarityContinuityAnalysis.Value != polarityContinuityAnalysis;

            // When previous connector is null
            var connectorTypeChanged = TestConfig == null
                                       || TestConfig.Connector != testConfig.Connector;

            _polarityContinuityAnalysis = polarityContinuityAnalysis;

            flushFiberResult |= polarityContinuityAnalysisChanged;

            Fibers.ChangeTestConfig(testConfig, flushFiberResult);

            // A connector change alone rebuilds the sections without resetting the selected
            // section. A flush also clears the old images.
            if (connectorTypeChanged || flushFiberResult)
            {
                CreateSections(flushFiberResult);
            }

            CheckSections();

            // Selection falls back to the first fiber. Only UpDown searches for a better
            // candidate.
            SelectedFiberIndex = 0;
            if (TestConfig.Connector == ConnectorType.UpDown)
            {
                SelectFiberIndex();
            }

            InAnalysisFiberIndex = -1;

            OnPropertyChanged(PropertyTestConfig);
        }

        /// <summary>
        /// Picks the first fiber by list position that is Detected and not yet inspected. If there
        /// is none, it picks the first Final fiber. If neither exists, the index stays 0.
        /// </summary>
        private void SelectFiberIndex()
        {
            for (var index = 0; index < Fibers.Count(); index++)
            {
                var fiber = Fibers.GetFiber(index);
                if (fiber.State == FiberState.Detected && fiber.InspectionResult == InspectionResult.NotConfigured)
                {
                    SelectedFiberIndex = index;
                    return;
                }
            }

            for (var index = 0; index < Fibers.Count(); index++)
            {
                if (Fibers.GetFiber(index).State == FiberState.Final)
                {
                    SelectedFiberIndex = index;
                    return;
                }
            }

            //Nothing to apply
        }

        /// <summary>
        /// Create the Sections according to TestConfig and flushImages
        /// </summary>
        /// <param name="flushImages"></param>
        private void CreateSections(bool flushImages)
        {
            // Images are cleared on the old section objects before the list is replaced with new
            // sections.
            if (flushImages)
            {
                foreach (var section in Sections)
                {
                    section.Image = null;
                }

                SelectedSectionIndex = 0;
            }

            Sections.Clear();
            Sections.AddRange(CreateSections(TestConfig));
            CheckSections();
        }

        /// <summary>
        /// Create the sections according to the test config
        /// </summary>
        /// <param name="testConfig"></param>
        /// <returns></returns>
        private static List<MpoSection> CreateSections(ITestConfig testConfig)
        {
            // Section 0 always exists, and sections 1 and 2 are added for three-capture
            // connectors, so the count is 1 or 3.
            var sections = new List<MpoSection> { new MpoSection(0) };

            if (testConfig.Connector.IsThreeCapture())
            {
                sections.Add(new MpoSection(1));
                sections.Add(new MpoSection(2));
            }

            return sections;
        }

        /// <summary>
        /// Return selected fiber
        /// </summary>
        /// <returns></returns>
        public virtual MpoFiber GetSelectedFiber()
        {
            return Fibers.GetFiber(SelectedFiberIndex);
        }

        /// <summary>
        /// Return section according to its index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public MpoSection GetSectionByIndex(int index)
        {
            // Reads by list position, not by MpoSection.Index. The two match because
            // CreateSections adds the sections in order 0, 1, 2.
            return Sections[index];
        }

        /// <summary>
        /// Set the active section
        /// </summary>
        /// <param name="index"></param>
        public void SetActiveSection(int index)
        {
            // Once the matching section is found, it and every section after it in the list get
            // AutoFocusRequest false. For example, index 1 of 3 clears sections 1 and 2 and leaves
            // section 0. An unknown index changes nothing.
            var notTarget = false;
            foreach (var section in Sections)
            {
                if (section.Index == index)
                {
                    SelectedSectionIndex = index;
                    notTarget = true;
                }

                if (notTarget)
                {
                    section.AutoFocusRequest = false;
                }
            }
        }

        /// <summary>
        /// Update the measure
        /// </summary>
        /// <param name="deltaXLeft"></param>
        /// <param name="deltaYLeft"></param>
        /// <param name="deltaXRight"></param>
        /// <param name="deltaYRight"></param>
        /// <param name="highResolution"></param>
        public void UpdateMeasure(int deltaXLeft, int deltaYLeft, int deltaXRight, int deltaYRight, bool highResolution)
        {
            // Needs three sections: the left deltas go to section 0 and the right deltas to
            // section 2. With a single section, reading position 2 throws.
            var upSection = this.GetSectionByIndex(0);
            upSection.DeltaX = deltaXLeft;
            upSection.DeltaY = deltaYLeft;

            var downSection = this.GetSectionByIndex(2);
            downSection.DeltaX = deltaXRight;
            downSection.DeltaY = deltaYRight;

            HighResolution = highResolution;
        }

        /// <summary>
        /// Update the fibers
        /// </summary>
        /// <param name="fibers"></param>
        /// <param name="extractFiber"></param>
        /// <returns></returns>
        public bool UpdateFibers(
            List<MpoFiber> fibers,
            Func<MpoFiber, ICmaxDrawable, ICmaxDrawable> extractFiber)
        {
            return Fibers.UpdateFibersImage(fibers, Sections, extractFiber);
        }

        public void UpdateFibers(List<MpoFiber> fibers)
        {
            // Replaces the table and bumps FibersUpdate so that listeners are notified.
            Fibers.UpdateFibers(fibers);
            FibersUpdate++;
        }

        /// <summary>
        /// Fails if any section's focus is Bad. An empty section list passes.
        /// </summary>
        public bool CanDoAnalysis()
        {
            foreach (var section in Sections)
            {
                if (!CanDoAnalysisOnSection(section))
                {
                    return false;
                }
            }

            return true;
        }

        private bool CanDoAnalysisOnSection(MpoSection section)
        {
            if (section.FocusQuality == FocusLikeliness.Bad)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fail and StoppedOnFirstFail give Fail. Pass and Unknown go through the polarity and
        /// continuity checks. Any other status gives None and returns false, meaning the results
        /// are not final.
        /// </summary>
        public bool UpdateStatus(MpoResultCompletionStatus completionStatus)
        {
            var isFinalResults = false;
            var globalResult = Verdict.None;

            switch (completionStatus)
            {
                case MpoResultCompletionStatus.Fail:
                case MpoResultCompletionStatus.StoppedOnFirstFail:
                    globalResult = Verdict.Fail;
                    isFinalResults = true;
                    break;

                case MpoResultCompletionStatus.Pass:
                    globalResult = GetPolarityAndContinuityGlobalPassFail(Verdict.Pass);
                    isFinalResults = true;
                    break;

                case MpoResultCompletionStatus.Unknown:
                    globalResult = GetPolarityAndContinuityGlobalPassFail(Verdict.None);
                    isFinalResults = true;
                    break;
            }

            GlobalResult = globalResult;
            CompletionStatus = completionStatus;
            return isFinalResults;
        }

        /// <summary>
        /// Applies only to three-capture connectors. With polarity analysis and expected polarity
        /// A, a measured B gives Fail. A measured A turns a None verdict into Pass. When nothing is
        /// expected, a None verdict becomes Unknown. Then any fiber whose GlobalFiberResult equals
        /// false fails the whole connector.
        /// </summary>
        private Verdict GetPolarityAndContinuityGlobalPassFail(Verdict currentVerdict)
        {
            if (TestConfig == null || !TestConfig.Connector.IsThreeCapture())
            {
                return currentVerdict;
            }

            // Polarity
            if (TestConfig.PolarityAnalysis)
            {
                if (PolarityExpected != Polarity.None)
                {
                    if (PolarityExpected != Polarity)
                    {
                        return Verdict.Fail;
                    }

                    if (currentVerdict == Verdict.None)
                    {
                        currentVerdict = Verdict.Pass;
                    }
                }
                if (currentVerdict == Verdict.None)
                {
                    currentVerdict = Verdict.Unknown;
                }
            }

            if (!TestConfig.ContinuityAnalysis)
            {
                return currentVerdict;
            }

            foreach (var fiber in Fibers)
            {
                if (fiber.GlobalFiberResult == false)
                {
                    return Verdict.Fail;
                }
            }

            return currentVerdict;
        }

        public void SignalUpdate()
        {
            // Increments the counter only to raise a FiberUpdate notification.
            FiberUpdate++;
        }

        /// <summary>
        /// In key-up orientation, when switchIfKeyUp is set, A and B swap and C and D swap. A
        /// resulting D is then stored as None. For example, a measured C in key-up becomes D and
        /// ends as None. The expected polarity is stored as given.
        /// </summary>
        public void UpdatePolarity(Polarity polarity, Polarity polarityExpected, bool switchIfKeyUp)
        {
            if (switchIfKeyUp && TestConfig.IsKeyUp)
            {
                switch (polarity)
                {
                    case Polarity.A:
                        polarity = Polarity.B;
                        break;

                    case Polarity.B:
                        polarity = Polarity.A;
                        break;

                    case Polarity.C:
                        polarity = Polarity.D;
                        break;

                    case Polarity.D:
                        polarity = Polarity.C;
                        break;
                }
            }

            if (polarity == Polarity.D)
            {
                polarity = Polarity.None;
            }

            Polarity = polarity;
            PolarityExpected = polarityExpected;
        }
    }
}
