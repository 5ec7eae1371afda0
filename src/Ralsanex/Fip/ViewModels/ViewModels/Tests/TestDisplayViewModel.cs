/*
 * Presents the verdict, polarity text, image and focus for the connector's selected fiber.
 * Refreshes come from a new fiber selection, from any change in the measure info and from a
 * subject change reported by the tests binder. Each of these runs RefreshFiberInfo, which
 * recomputes the verdict and polarity from the test state, then the current image, then the focus.
 * Image changes on the fiber itself refresh only the image, and ToggleCurrentImage lets a command
 * from the factory switch the image.
 */
using System.ComponentModel;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace Ralsanex.Fip.ViewModels.ViewModels.Tests
{
    public class TestDisplayViewModel : CurrentFiberObserver
    {
        private readonly CommandFactory _commandFactory;
        private readonly TestsBinder _testsBinder;
        public static readonly string PropertyGlobalResult = "GlobalResult";
        public static readonly string PropertyTestConfig = "TestConfig";
        public static readonly string PropertyCurrentImage = "CurrentImage";
        public static readonly string PropertyToggleCurrentImageCommand = "ToggleCurrentImageCommand";
        private Verdict _globalResult;
        private ICmaxDrawable _currentImage;
        private ITestConfig _testConfig;
        public static string PropertyPolarityText = "PolarityText";
        private string _polarityText;
        public static string PropertyPolarityResultVisible = "PolarityResultVisible";
        private bool _polarityVisible;

        public TestDisplayViewModel(CommandFactory commandFactory, IMeasureInfo measureInfo, TestsBinder testsBinder,
         FocusViewModel focus) : base(measureInfo)
        {
            _commandFactory = commandFactory;
            _testsBinder = testsBinder;
            Focus = focus;

            // Registers SubjectChange so that a change of test triggers a full refresh.
            _testsBinder.Initialize(SubjectChange);

            // Needed because refreshes reached from the base constructor return early, before
            // _commandFactory is set.
            RefreshFiberInfo();
        }

        public FocusViewModel Focus { get; private set; }

        public Ralsanex.Fip.Models.Results.MeasureResult MeasureResult {
            get {
                // Null when there is no fiber, or when DisplayNoImageMessage reports an invalid
                // measure.
                return (CurrentFiber == null || DisplayNoImageMessage) ? null : CurrentFiber.MeasureResult;
            }
        }

        public ITestConfig TestConfig
        {
            get { return _testConfig; }
            private set { ChangeProperty(PropertyTestConfig, value, ref _testConfig); }
        }

        public Verdict GlobalResult
        {
            get { return _globalResult; }
            // Unlike the other setters, this one raises its notification on every assignment, even
            // when the verdict is unchanged.
            private set {
                _globalResult = value;
                OnPropertyChanged(PropertyGlobalResult);
            }
        }

        public string PolarityText {
            private set { ChangeProperty(PropertyPolarityText, value, ref _polarityText); }
            get { return _polarityText; }
        }

        public bool PolarityResultVisible{
            private set { ChangeProperty(PropertyPolarityResultVisible, value, ref _polarityVisible); }
            get { return _polarityVisible; }
        }

        /// <summary>
        /// _commandFactory is set only in this class's constructor body, so this is false while the
        /// base constructor runs, and refreshes reached from there do nothing.
        /// </summary>
        private bool CanUpdateViewModel()
        {
            return _commandFactory != null;
        }

        protected override void CurrentFiberOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!CanUpdateViewModel()) return;

            // Other fiber property changes are ignored here.
            if (e.PropertyName == MpoFiber.PropertyImageCapture || e.PropertyName == MpoFiber.PropertyImageResult)
            {
                RefreshCurrentImage();
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // A new selected fiber needs a full refresh, not just an image update.
            if (propertyName == CurrentFiberObserver.PropertyCurrentFiber) {
                RefreshFiberInfo();
            }
        }

        private void RefreshCurrentImage()
        {
            // With no fiber, or while the in-progress test is selected, the image is cleared and
            // results are reported as unavailable.
            if (CurrentFiber == null || _testsBinder.TestsSubject.InProgressSelected)
            {
                CurrentImage = null;
                AreTestResultAvailable = false;
                return;
            }

            // The result image takes precedence over the raw capture when both exist.
            var currentImage = CurrentFiber.ImageResult ?? CurrentFiber.ImageCapture;
            AreTestResultAvailable = currentImage != null;
            CurrentImage = currentImage; //Always assign to keep bindings alive even in some NoImageMessage case

            // The extra notification makes bindings re-read the image even when its value did not
            // change.
            if (DisplayNoImageMessage)
            {
                OnPropertyChanged(PropertyCurrentImage);
            }
        }

        /// <summary>
        /// Runs the base refresh first so that CurrentFiber is up to date, then recomputes the
        /// fiber info for that fiber.
        /// </summary>
        protected override void RefreshMeasureInfo()
        {
            base.RefreshMeasureInfo();
            RefreshFiberInfo();
        }

        /// <summary>
        /// Blocks re-entry while a refresh runs, for example from notifications raised by the
        /// setters or by Focus.UpdateFocus; the finally block clears it even when a step throws.
        /// </summary>
        private bool _fiberInfoRefreshing;
        private void RefreshFiberInfo()
        {
            if (!CanUpdateViewModel() || _fiberInfoRefreshing) return;

            try
            {
                _fiberInfoRefreshing = true;
                var testConfig = MeasureInfo.Connector.TestConfig;
                var testInprogressOrLast = _testsBinder.CurrentTest;
                var globalResult = Verdict.Unknown;
                var  polarityText = string.Empty;
                var polarityVisible = false;
                // A flow test reports its measure verdict as soon as it is measured; otherwise an
                // analysed test takes the connector's global verdict and polarity results. Any
                // other state leaves Unknown, empty text and hidden polarity.
                if (testInprogressOrLast is TestFlowTest && testInprogressOrLast.IsStateSet(FipTestState.Measured))
                {
                    globalResult = testInprogressOrLast.Measure.Result;
                }
                else if (testInprogressOrLast.IsStateSet(FipTestState.Analyzed))
                {
                    globalResult = MeasureInfo.Connector.GlobalResult;
                    polarityText = MeasureInfo.Connector.GetPolarityResults();
                    // Polarity is shown only for a three-capture connector with polarity analysis
                    // turned on; a null config hides it.
                    polarityVisible = (testConfig != null && testConfig.Connector.IsThreeCapture()) && (testConfig.PolarityAnalysis);
                }
                GlobalResult = globalResult;
                PolarityText = polarityText;
                PolarityResultVisible = polarityVisible;
                TestConfig = testConfig;
                RefreshCurrentImage();

                // Focus is updated only when a fiber exists; the image refresh above already
                // handles the null case.
                if (CurrentFiber == null) return;
                Focus.UpdateFocus(CurrentFiber);

            }
            finally
            {
                _fiberInfoRefreshing = false;
            }



        }

        public bool AreTestResultAvailable { get; private set; }
        public bool DisplayNoImageMessage
        {
            get {
                var test = _testsBinder.TestsSubject.CurrentModification as TestFlowTest;
                // True only for a flow test whose measure is invalid; any other kind of current
                // modification gives false.
                return test != null && test.IsInvalidMeasure();
            }
        }
        public ICmaxDrawable CurrentImage
        {
            get { return _currentImage; }
            private set { ChangeProperty(PropertyCurrentImage, value, ref _currentImage); }
        }

        /// <summary>
        /// Hands the current image to the command, runs it and takes back the image the command
        /// leaves, so the command decides which image comes next; nothing changes when the command
        /// cannot execute.
        /// </summary>
        public void ToggleCurrentImage()
        {
            var toggleCurrentImageCommand = _commandFactory.GetCommand<ToggleCurrentImageCommand>();
            if (!toggleCurrentImageCommand.CanExecute(null))
                return;
            toggleCurrentImageCommand.CurrentImage = CurrentImage;
            toggleCurrentImageCommand.Execute(null);
            CurrentImage = toggleCurrentImageCommand.CurrentImage;
        }

        /// <summary>
        /// The old and new tests are ignored; the refresh reads the binder's current test itself.
        /// </summary>
        private void SubjectChange(FipTest oldTest, FipTest newTest)
        {
            RefreshFiberInfo();
        }

        public bool DisplayCurrentFiberStatus
        {
            get {
                // True only when a test config exists and its connector passes IsMf.
                return (MeasureInfo.Connector.TestConfig != null && MeasureInfo.Connector.TestConfig.Connector.IsMf());
            }
        }
    }
}
