/*
 * Keeps two identifications: the one for the next new test, taken from the repository and
 * refreshed from NewTestInfo, and one for an existing measure. It exposes whichever is selected as
 * CurrentIdentification with change notification. Changes of NewTestInfo's update count copy
 * probe, location and, off mobile, platform and power meter data into the next identification and
 * commit it. SetTestFlowIdentification replaces both identifications for a test flow and leaves
 * the measure identification selected.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Identifications
{
    public class IdentificationProxy : NotifierObject
    {
        private FipIdentification _currentIdentification;
        public static readonly string PropertyCurrentIdentification = "CurrentIdentification";

        public IdentificationProxy(IIdentificationRepository identificationRepository, NewTestInfo newTestInfo)
        {
            NewTestInfo = newTestInfo;
            NextIdentification = identificationRepository.Identification;
            MeasureIdentification = FipIdentification.CreateMeasureIdentification();
            // The next-test identification is selected at the start.
            CurrentIdentification = NextIdentification;

            NewTestInfo.PropertyChanged += NewTestInfoOnPropertyChanged;
        }

        public FipIdentification NextIdentification { get; private set; }

        public FipIdentification MeasureIdentification { get; private set; }

        public FipIdentification CurrentIdentification
        {
            get { return _currentIdentification; }
            private set { ChangeProperty(PropertyCurrentIdentification, value, ref _currentIdentification); }
        }

        public NewTestInfo NewTestInfo { get; private set; }

        private void NewTestInfoOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes are ignored, so the next identification is refreshed only
            // when the update count notification fires.
            if (e.PropertyName == NewTestInfo.PropertyUpdateCount)
            {
                UpdateNextIdentification();
            }
        }

        private void UpdateNextIdentification()
        {
            NextIdentification.ProbeSerialNumber = NewTestInfo.ProbeSerialNumber;
            NextIdentification.ProbeModel = NewTestInfo.ProbeModel;
            NextIdentification.ProbeFirmwareVersion = NewTestInfo.ProbeFirmwareVersion;
            NextIdentification.Geolocation = NewTestInfo.Geolocation;

            // On mobile platforms the platform and power meter fields are not copied and keep
            // their previous values.
            if (!RunningDevice.Current.PlatformType.IsMobile())
            {
                NextIdentification.PlatformSerialNumber = NewTestInfo.PlatformSerialNumber;
                NextIdentification.PowerMeterSerialNumber = NewTestInfo.PowerMeterSerialNumber;
                NextIdentification.PowerMeterModel = NewTestInfo.PowerMeterModel;
            }

            NextIdentification.CommitChanges();
        }

        public void UpdateNewMeasureIdentification(FipIdentification measureIdentification)
        {
            // After the main fields are applied, the separator, the geolocation and the
            // geolocation field's own value are copied too.
            measureIdentification.ApplyIdentificationAndPreserveCapture(NextIdentification);
            measureIdentification.Separator = NextIdentification.Separator;
            measureIdentification.Geolocation = NextIdentification.Geolocation;
            measureIdentification.GeolocationField.Geolocation = NextIdentification.GeolocationField.Geolocation;
        }

        public string GetNextTestName()
        {
            var newIncrementation = false;
            // The next identification serves as both arguments, and the flag about a new
            // incrementation is discarded.
            return FileNamePreviewer.GetIncrementedFileName(NextIdentification, NextIdentification, out newIncrementation);
        }

        /// <summary>
        /// Order matters here. The next identification is replaced and refreshed from NewTestInfo,
        /// the measure identification is replaced, and then it is filled from the measure's
        /// identification when a measure is given, or otherwise from itself.
        /// SelectMeasureIdentification also makes it current, and the final commit saves it.
        /// </summary>
        public void SetTestFlowIdentification(FipIdentification identification, FipIdentification nextIdentification, Measures.ICmaxMeasure measure)
        {
            NextIdentification = nextIdentification;
            UpdateNextIdentification();
            MeasureIdentification = identification;

            if (measure != null)
            {
                SelectMeasureIdentification(measure.Identification);

            }
            else
            {
                SelectMeasureIdentification(identification);
            }

            MeasureIdentification.CommitChanges();
        }

        public void SelectNextIdentification()
        {
            CurrentIdentification = NextIdentification;
        }

        /// <summary>
        /// Fields are applied onto the held MeasureIdentification object rather than replacing the
        /// reference. The geolocation is overwritten only when the source has one, and then the
        /// measure identification becomes current.
        /// </summary>
        public void SelectMeasureIdentification(FipIdentification measureIdentification)
        {
            MeasureIdentification.ApplyIdentification(measureIdentification);

            if (measureIdentification.Geolocation != null)
            {
                MeasureIdentification.Geolocation = measureIdentification.Geolocation;
            }

            CurrentIdentification = MeasureIdentification;
        }
    }
}
