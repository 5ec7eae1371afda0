/*
 * Describes one measure file for the archive listing: its thumbnail, verdict, test configuration
 * name, connector and inspection date. The measure constructor copies these values out of a
 * measure and falls back to a default wherever a source object is null. Each property setter
 * passes its name constant, its new value and its backing field to ChangeProperty. Because the
 * class uses opt-in serialization, only the members marked JsonProperty are written.
 */
using System;
using Newtonsoft.Json;
using Ralsanex.Fip.Models.Measures;

namespace Ralsanex.Fip.Models.Files
{
    /// <summary>
    /// A measure file of the archive: name, thumbnail, verdict, test configuration, connector and inspection date.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CMaxArchiveFileModel : FileModel
    {
        /// <summary>
        /// The names come from nameof, so they follow any renaming of the properties.
        /// </summary>
        public const string FilePictureProperty = nameof(FilePicture);
        public const string PassProperty = nameof(Pass);
        public const string TestConfigurationProperty = nameof(TestConfiguration);
        public const string ConnectorProperty = nameof(Connector);
        public const string InspectionDateProperty = nameof(InspectionDate);

        private byte[] _filePicture;
        private bool? _pass;
        private string _testConfiguration;
        private ConnectorType _connector;
        private DateTime _inspectionDate;

        public CMaxArchiveFileModel()
        {
        }

        public CMaxArchiveFileModel(ICmaxMeasure measure)
        {
            FileName = measure.FileName;
            // This is the time the model is built, not a value read from the measure.
            FileLastModificationDate = DateTime.Now;
            Pass = measure.Result.ToNullableVerdict();
            // A missing configuration list or selection leaves the name null.
            TestConfiguration = measure.TestConfigurations?.SelectedTestConfig?.Name;
            // Without connector info, the connector falls back to the enum's default value.
            Connector = measure.MeasureConnector?.TestConfig?.Connector ?? default(ConnectorType);
            // Without identification, the date is DateTime.MinValue.
            InspectionDate = measure.Identification?.InspectionDate ?? DateTime.MinValue;
        }

        /// <summary>
        /// Thumbnail of the measure (JPEG).
        /// </summary>
        [JsonProperty]
        public byte[] FilePicture
        {
            get => _filePicture;
            set => ChangeProperty(FilePictureProperty, value, ref _filePicture);
        }

        /// <summary>
        /// The verdict; null when the measure has none.
        /// </summary>
        [JsonProperty]
        public bool? Pass
        {
            get => _pass;
            set => ChangeProperty(PassProperty, value, ref _pass);
        }

        [JsonProperty]
        public string TestConfiguration
        {
            get => _testConfiguration;
            set => ChangeProperty(TestConfigurationProperty, value, ref _testConfiguration);
        }

        [JsonProperty]
        public ConnectorType Connector
        {
            get => _connector;
            set => ChangeProperty(ConnectorProperty, value, ref _connector);
        }

        [JsonProperty]
        public DateTime InspectionDate
        {
            get => _inspectionDate;
            set => ChangeProperty(InspectionDateProperty, value, ref _inspectionDate);
        }
    }
}
