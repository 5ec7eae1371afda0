/*
 * Describes one identification entry: its id, an editable Value, and metadata for display and
 * automatic naming (Order, Name, MaxLength, read-only, clickable and custom flags, filename
 * inclusion and position, increment flag). Metadata for each id comes from a static table filled
 * by UseDefaultIdentificationField (editable layout) or UseReadonlyIdentificationField (read-only
 * layout). Each of these ends with AddReadonlyIdentificationField, and one of them must run before
 * any field is built by id. CreateCustom builds a field without the table.
 */
using System;
using System.Collections.Generic;
using Ralsanex.Fip.Resources;
using Ralsanex.Fip.Resources.Properties.Optical;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Identifications
{
    public class IdentificationField : IIdentificationField
    {
        //to support compatibility with autonaming (textbox can show this value)
        private const int _dontCareMaxLenght = 100;
        /// <summary>
        /// Length used by entries that set none; the custom cable, location and connector ids use
        /// CUSTOM_FIELD_MAXLENGHT, and the comment uses COMMENT_MAXLENGHT in the editable layout.
        /// </summary>
        public const int MAXLENGHT = 30;
        public const int CUSTOM_FIELD_MAXLENGHT = 127;
        public const int COMMENT_MAXLENGHT = 256;

        /// <summary>
        /// Shared by every instance and keyed by field id. Refilling it affects only fields created
        /// later, since constructors copy each value out.
        /// </summary>
        private static readonly Dictionary<int, IdentificationDefaultInfo> DefaultIdentificationInfos =
            new Dictionary<int, IdentificationDefaultInfo>();

        private bool _includeInFilename;

        public IdentificationField(int id) : this(id, true)
        {
        }

        public IdentificationField(IdentificationEnum id) : this((int) id)
        {
        }

        /// <summary>
        /// With useDefaultInfo false, which only CreateCustom passes, just Id is set and the id
        /// need not be in the table; otherwise a missing id throws KeyNotFoundException.
        /// </summary>
        private IdentificationField(int id, bool useDefaultInfo)
        {
            Id = id;
            if (!useDefaultInfo)
                return;
            IdentificationDefaultInfo defaultInfo = DefaultIdentificationInfos[id];
            Order = defaultInfo.Order;
            Name = defaultInfo.Name;
            Value = defaultInfo.Value;
            MaxLength = defaultInfo.MaxLength;
            IsReadOnly = defaultInfo.IsReadOnly;
            IsClickable = defaultInfo.IsClickable;
            // Assigned before OrderInAutonaming, so the -1 its setter may write is then replaced
            // by the table value, which is -1 for every entry.
            IncludeInFilename = defaultInfo.IncludeInFilename;
            CustomField = defaultInfo.CustomField;
            IncrementActive = defaultInfo.IncrementActive;
            OrderInAutonaming = defaultInfo.OrderInAutonaming;
            if (CustomField)
            {
                CustomIdentifier = defaultInfo.Name;
            }
            
        }

        /// <summary>
        /// Takes the user-editable state from field and the fixed metadata from the table, so
        /// field's id must be registered there. OrderInAutonaming is copied after
        /// IncludeInFilename, so a source with IncludeInFilename false keeps its own
        /// OrderInAutonaming instead of the -1 the setter writes.
        /// </summary>
        public IdentificationField(IIdentificationField field)
        {
            Id = field.Id;
            Value = field.Value;
            IncludeInFilename = field.IncludeInFilename;
            CustomIdentifier = field.CustomIdentifier;
            IncrementActive = field.IncrementActive;
            OrderInAutonaming = field.OrderInAutonaming;
            IdentificationDefaultInfo defaultInfo = DefaultIdentificationInfos[Id];
            Order = defaultInfo.Order;
            Name = defaultInfo.Name;
            MaxLength = defaultInfo.MaxLength;
            IsReadOnly = defaultInfo.IsReadOnly;
            IsClickable = defaultInfo.IsClickable;
            CustomField = defaultInfo.CustomField;
        }

        public int Id { get; private set; }

        public int Order { get; set; }
        public int OrderInAutonaming { get; set; }

        public string Name { get; private set; }

        public bool CustomField { get; private set; }

        public string CustomIdentifier { get; set; }

        public bool IsClickable { get; private set; }

        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// Clearing the flag also sets OrderInAutonaming to -1; setting it to true leaves
        /// OrderInAutonaming unchanged.
        /// </summary>
        public bool IncludeInFilename
        {
            get
            {
                return _includeInFilename;
            }
            set
            {
                _includeInFilename = value;
                if (value == false)
                {
                    OrderInAutonaming = -1;
                }
            }
        }

        public bool IncrementActive { get; set; }

        public int MaxLength { get; private set; }

        public virtual string Value { get; set; }

        /// <summary>
        /// True for a null or empty Value, or for a field marked none through CustomIdentifier.
        /// </summary>
        public bool IsNoneOrEmpty() => string.IsNullOrEmpty(Value) || IsNone();

        public bool IsNone()
        {
            return CustomIdentifier == FipIdentificationNames.FieldNone;
        }

        /// <summary>
        /// Null or empty input gives string.Empty; otherwise each Environment.NewLine sequence
        /// becomes a space and the result is cut to MaxLength. Example: with MaxLength 30, a
        /// 40-character line returns its first 30 characters.
        /// </summary>
        public string Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            value = value.Replace(Environment.NewLine, " ");

            return value.Substring(0, Math.Min(value.Length, MaxLength));
        }

        /// <summary>
        /// On the first fill in a process, the static order counter gives JobId Order 0 through
        /// Frame 13, with CustomFileName at 11 and ConnectorId at 12, and then FipModel 14 onward.
        /// A later refill keeps counting from where the counter stopped.
        /// </summary>
        public static void UseDefaultIdentificationField()
        {
            DefaultIdentificationInfos[(int) IdentificationEnum.JobId] =
                new IdentificationDefaultInfo(FipIdentificationNames.JobId);
            DefaultIdentificationInfos[(int) IdentificationEnum.Company] =
                new IdentificationDefaultInfo(FipIdentificationNames.Company);
            DefaultIdentificationInfos[(int) IdentificationEnum.Customer] =
                new IdentificationDefaultInfo(FipIdentificationNames.Customer);
            DefaultIdentificationInfos[(int) IdentificationEnum.OperatorA] =
                new IdentificationDefaultInfo(FipIdentificationNames.OperatorA);
            DefaultIdentificationInfos[(int) IdentificationEnum.OperatorB] =
                new IdentificationDefaultInfo(FipIdentificationNames.OperatorB);
            DefaultIdentificationInfos[(int)IdentificationEnum.Comment] =
                new IdentificationDefaultInfo(FipIdentificationNames.Comments, COMMENT_MAXLENGHT, false);
            DefaultIdentificationInfos[(int) IdentificationEnum.CableId] =
                new IdentificationDefaultInfo(FipIdentificationNames.CableId, CUSTOM_FIELD_MAXLENGHT, true);
            // The only editable entry that starts with a value, "Fiber", and with
            // IncludeInFilename and IncrementActive set.
            DefaultIdentificationInfos[(int) IdentificationEnum.FiberId] = new IdentificationDefaultInfo(
                FipIdentificationNames.FiberId, "Fiber", CUSTOM_FIELD_MAXLENGHT, true, false, false, true, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.LocationA] =
                new IdentificationDefaultInfo(FipIdentificationNames.LocationA, CUSTOM_FIELD_MAXLENGHT, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.LocationB] =
                new IdentificationDefaultInfo(FipIdentificationNames.LocationB, CUSTOM_FIELD_MAXLENGHT, true);
            // Starts with the same label that LocationDirectionMappings gives CableDirection.AB.
            DefaultIdentificationInfos[(int) IdentificationEnum.Direction] = new IdentificationDefaultInfo(
                FipIdentificationNames.LocationDirection, OpticalResources.Get("ABDirection"), _dontCareMaxLenght);
            DefaultIdentificationInfos[(int)IdentificationEnum.CustomFileName] =
                new IdentificationDefaultInfo(FipIdentificationNames.CustomFileName, "",
                    Autonaming.MaxFilenameLenghtWithoutExtension, false, false, false, false, false);
            DefaultIdentificationInfos[(int) IdentificationEnum.ConnectorId] =
                new IdentificationDefaultInfo(FipIdentificationNames.ConnectorId, CUSTOM_FIELD_MAXLENGHT, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.Frame] =
                new IdentificationDefaultInfo(FipIdentificationNames.Frame);
            AddReadonlyIdentificationField();
        }

        /// <summary>
        /// Instrument, date, version and geolocation entries, all read-only; only Geolocation is
        /// clickable. The power meter and host serial entries are registered only off mobile
        /// platforms, so building those ids on mobile throws KeyNotFoundException.
        /// </summary>
        private static void AddReadonlyIdentificationField()
        {
            DefaultIdentificationInfos[(int) IdentificationEnum.FipModel] =
                new IdentificationDefaultInfo(FipIdentificationNames.ProbeModel, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.FipSerialNumber] =
                new IdentificationDefaultInfo(FipIdentificationNames.ProbeSerialNumber, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.InspectionDate] =
                new IdentificationDefaultInfo(FipIdentificationNames.InspectionDate, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.AnalysisDate] =
                new IdentificationDefaultInfo(FipIdentificationNames.AnalysisDate, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.Geolocation] =
                new IdentificationDefaultInfo(FipIdentificationNames.Geolocation, "", _dontCareMaxLenght, false, true,
                    true, false, false);
            DefaultIdentificationInfos[(int) IdentificationEnum.AnalysisSoftwareVersion] =
                new IdentificationDefaultInfo(FipIdentificationNames.AnalysisSoftwareVersion, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.FipFirmwareversion] =
                new IdentificationDefaultInfo(FipIdentificationNames.ProbeFirmwareVersion, true);
            if (!Mvvm.RunningDevice.Current.PlatformType.IsMobile())
            {
                DefaultIdentificationInfos[(int) IdentificationEnum.PowerMeterModel] =
                    new IdentificationDefaultInfo(FipIdentificationNames.PowerMeterModel, true);
                DefaultIdentificationInfos[(int) IdentificationEnum.PowerMeterSerialNumber] =
                    new IdentificationDefaultInfo(FipIdentificationNames.PowerMeterSerialNumber, true);

                DefaultIdentificationInfos[(int) IdentificationEnum.HostSerialNumber] =
                    new IdentificationDefaultInfo(FipIdentificationNames.PlatformSerialNumber, true);
            }
        }

        /// <summary>
        /// Same ids as the editable layout, all read-only with the MAXLENGHT length. CableId,
        /// FiberId, LocationA, LocationB and ConnectorId stay custom fields, and FiberId gets no
        /// default value and no filename or increment flag.
        /// </summary>
        public static void UseReadonlyIdentificationField()
        {
            DefaultIdentificationInfos[(int) IdentificationEnum.JobId] =
                new IdentificationDefaultInfo(FipIdentificationNames.JobId, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.Company] =
                new IdentificationDefaultInfo(FipIdentificationNames.Company, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.Customer] =
                new IdentificationDefaultInfo(FipIdentificationNames.Customer, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.OperatorA] =
                new IdentificationDefaultInfo(FipIdentificationNames.OperatorA, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.OperatorB] =
                new IdentificationDefaultInfo(FipIdentificationNames.OperatorB, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.Comment] =
                new IdentificationDefaultInfo(FipIdentificationNames.Comments, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.CableId] =
                new IdentificationDefaultInfo(FipIdentificationNames.CableId, true, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.FiberId] =
                new IdentificationDefaultInfo(FipIdentificationNames.FiberId, true, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.LocationA] =
                new IdentificationDefaultInfo(FipIdentificationNames.LocationA, true, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.LocationB] =
                new IdentificationDefaultInfo(FipIdentificationNames.LocationB, true, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.Direction] =
                new IdentificationDefaultInfo(FipIdentificationNames.LocationDirection, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.ConnectorId] =
                new IdentificationDefaultInfo(FipIdentificationNames.ConnectorId, true, true);
            DefaultIdentificationInfos[(int) IdentificationEnum.Frame] =
                new IdentificationDefaultInfo(FipIdentificationNames.Frame, true);
            DefaultIdentificationInfos[(int)IdentificationEnum.CustomFileName] =
                new IdentificationDefaultInfo(FipIdentificationNames.CustomFileName, true);
            AddReadonlyIdentificationField();
        }

        /// <summary>
        /// Every property not set here keeps its type default, so IncludeInFilename is false and
        /// OrderInAutonaming is 0 rather than -1.
        /// </summary>
        public static IdentificationField CreateCustom(int id, string name, int maxLenght, int order)
        {
            return new IdentificationField(id, false) { Name = name, MaxLength = maxLenght, Order = order };
        }

        /// <summary>
        /// Immutable metadata for one id. The shorter constructors fill the rest with an empty
        /// value, MAXLENGHT and false flags, and OrderInAutonaming is always -1.
        /// </summary>
        private class IdentificationDefaultInfo
        {
            /// <summary>
            /// Counts every instance ever created, across both layouts, and gives each one the next
            /// Order.
            /// </summary>
            private static int _currentOrder;

            public IdentificationDefaultInfo(string name) : this(name, MAXLENGHT, false)
            {
            }

            public IdentificationDefaultInfo(string name, bool isReadonly)
                : this(name, "", MAXLENGHT, false, isReadonly, false, false, false)
            {
            }

            public IdentificationDefaultInfo(string name, int maxLength, bool customField)
                : this(name, "", maxLength, false, false, false, customField, false)
            {
            }

            public IdentificationDefaultInfo(string name, bool isReadonly, bool customField)
                : this(name, "", MAXLENGHT, false, isReadonly, false, customField, false)
            {
            }

            public IdentificationDefaultInfo(string name, string value, int maxLength)
                : this(name, value, maxLength, false, false, false, false, false)
            {
            }

            public IdentificationDefaultInfo(string name, string value, int maxLength, bool includeInFileName,
                bool isReadonly, bool isClickable, bool customField, bool incrementActive)
            {
                Order = _currentOrder++;
                Name = name;
                Value = value;
                MaxLength = maxLength;
                IncludeInFilename = includeInFileName;
                IsReadOnly = isReadonly;
                IsClickable = isClickable;
                CustomField = customField;
                IncrementActive = incrementActive;
                OrderInAutonaming = -1;
            }

            public int Order { get; private set; }
            public string Name { get; private set; }
            public string Value { get; private set; }
            public bool IncludeInFilename { get; private set; }
            public int MaxLength { get; private set; }
            public bool IsClickable { get; private set; }
            public bool IsReadOnly { get; private set; }
            public bool CustomField { get; private set; }
            public bool IncrementActive { get; private set; }
            public int OrderInAutonaming { get; private set; }
        }
    }
}
