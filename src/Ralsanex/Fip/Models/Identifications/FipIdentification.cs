/*
 * Builds the fields that identify one result on top of BaseIdentification, and gives typed
 * properties that read or write each field by its IdentificationEnum id. Every construction path
 * runs the private two-argument constructor first, which adds the instrument, date and geolocation
 * fields. CreateDefaultIdentification and CreateMeasureIdentification then add the job and cable
 * fields. CreateAutonamingIdentification instead rebuilds the fields and increments of another
 * identification. The IdentificationField and GeolocationIdentificationField instances made here
 * by id copy metadata from IdentificationField's static table, so UseDefaultIdentificationField or
 * UseReadonlyIdentificationField must have filled it first, or the lookup throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.GeoLocation;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.Resources.Properties.Optical;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Identifications
{
    public class FipIdentification : BaseIdentification
    {
        /// <summary>
        /// Separator passed to BaseIdentification by CreateDefaultIdentification and
        /// CreateMeasureIdentification; CreateAutonamingIdentification uses the source
        /// identification's separator instead.
        /// </summary>
        private static readonly string DefaultSeparator;
        /// <summary>
        /// Maps each CableDirection value, as an int, to its localized label; every Direction field
        /// built here shares this one dictionary.
        /// </summary>
        private static readonly Dictionary<int, string> LocationDirectionMappings;
        /// <summary>
        /// Runs once, on first use of the class, so the labels kept in LocationDirectionMappings
        /// are whatever OpticalResources.Get returned at that moment.
        /// </summary>
        static FipIdentification()
        {
            DefaultSeparator = "_";
            LocationDirectionMappings = new Dictionary<int, string>
            {
            {(int) CableDirection.AB, OpticalResources.Get("ABDirection")},
            {(int) CableDirection.BA, OpticalResources.Get("BADirection")}
            };
        }

        /// <summary>
        /// Editable layout with increment support: after the two-argument constructor, the
        /// three-argument one adds the job and cable fields and an increment for each of CableId,
        /// FiberId, LocationA, LocationB, ConnectorId and Frame.
        /// </summary>
        public static FipIdentification CreateDefaultIdentification()
        {
            return new FipIdentification(true, DefaultSeparator, true);
        }

        /// <summary>
        /// Shared first step of every constructor. Each check uses the list taken once from
        /// GetAllFields before any AddField here, so it skips only ids the base already held.
        /// </summary>
        private FipIdentification(bool supportIncrement, string separator) : base(supportIncrement, separator)
        {
            List<IdentificationField> currentFields = GetAllFields();
            if (currentFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.InspectionDate) == null)
                AddField(new DateTimeIdentificationField(IdentificationEnum.InspectionDate));

            if (currentFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.AnalysisDate) == null)
                AddField(new DateTimeIdentificationField(IdentificationEnum.AnalysisDate));

            if (currentFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.Geolocation) == null)
                AddField(new GeolocationIdentificationField(IdentificationEnum.Geolocation));

            if (currentFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.FipModel) == null)
                AddField(new IdentificationField(IdentificationEnum.FipModel));

            if (currentFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.FipSerialNumber) == null)
                AddField(new IdentificationField(IdentificationEnum.FipSerialNumber));

            if (currentFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.FipFirmwareversion) == null)
                AddField(new IdentificationField(IdentificationEnum.FipFirmwareversion));

            if (currentFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.AnalysisSoftwareVersion) == null)
                AddField(new IdentificationField(IdentificationEnum.AnalysisSoftwareVersion));

            // The power meter and host serial fields are added only off mobile platforms, matching
            // IdentificationField, which registers their default metadata only in that case.
            if (!Mvvm.RunningDevice.Current.PlatformType.IsMobile())
            {
                if (currentFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.PowerMeterSerialNumber) == null)
                    AddField(new IdentificationField(IdentificationEnum.PowerMeterSerialNumber));
                if (currentFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.PowerMeterModel) == null)
                    AddField(new IdentificationField(IdentificationEnum.PowerMeterModel));
                if (currentFields.FirstOrDefault(x => x.Id == (int) IdentificationEnum.HostSerialNumber) == null)
                    AddField(new IdentificationField(IdentificationEnum.HostSerialNumber));
            }
        }

        /// <summary>
        /// Rebuilds an identification from another one's fields and increments: each source field
        /// is re-created as the concrete type its id needs, then source increments are attached to
        /// the matching new fields.
        /// </summary>
        public FipIdentification(string separator, IEnumerable<IIdentificationField> idFields, IEnumerable<IIncrementField> incrementFields) : this(true, separator)
        {
            foreach (IIdentificationField field in idFields)
            {
                // Direction becomes an EnumIdentificationField over LocationDirectionMappings that
                // keeps Order. Geolocation and the two dates get fresh typed fields that copy only
                // IncludeInFilename and Order, not the value. Any other id goes through
                // IdentificationField's copy constructor, which keeps Value, CustomIdentifier and
                // the autonaming settings, with Order then taken from the source instead of the
                // default table.
                if (field.Id == (int) IdentificationEnum.Direction)
                    AddField(new EnumIdentificationField(field, LocationDirectionMappings)
                    {
                        Order = field.Order
                    });
                else if (field.Id == (int) IdentificationEnum.Geolocation)
                    AddField(new GeolocationIdentificationField(field.Id) { IncludeInFilename = field.IncludeInFilename, Order = field.Order });
                else if (field.Id == (int) IdentificationEnum.InspectionDate || field.Id == (int) IdentificationEnum.AnalysisDate)
                    AddField(new DateTimeIdentificationField(field.Id) { IncludeInFilename = field.IncludeInFilename, Order = field.Order });
                else
                    AddField(new IdentificationField(field)
                    {
                        Order = field.Order
                    });
            }

            // Source increments are matched to the new fields by id, and an increment whose id has
            // no field here is dropped; IdentificationIncrement's copy constructor sets Active to
            // true whatever the source held.
            foreach (IIncrementField field in incrementFields)
            {
                var idField = FindField(field.Id);
                if (idField != null)
                    AddIncrement(idField, new IdentificationIncrement(idField, field));
            }
            // Adds increments for the six incrementable ids that still lack one. Example: if the
            // source carried increments only for FiberId and Frame, AddIncrement runs for CableId,
            // LocationA, LocationB and ConnectorId.
            List<IdentificationIncrement> increments = GetAllIncrements();
            int[] ids = {(int)IdentificationEnum.CableId, (int)IdentificationEnum.FiberId, (int)IdentificationEnum.LocationA, (int)IdentificationEnum.LocationB, (int)IdentificationEnum.ConnectorId, (int) IdentificationEnum.Frame };
            foreach (
                int incrementId in
                ids.Where(incrementId => !increments.Exists(x => x.Id == incrementId)))
                AddIncrement(incrementId);
        }

        /// <summary>
        /// Adds the editable job, cable and location fields, in the listed sequence, after the
        /// two-argument constructor has run.
        /// </summary>
        private FipIdentification(bool supportIncrement, string separator, bool addIncrements) : this(supportIncrement, separator)
        {
            AddField(new IdentificationField(IdentificationEnum.JobId));
            AddField(new IdentificationField(IdentificationEnum.Company));
            AddField(new IdentificationField(IdentificationEnum.Customer));
            AddField(new IdentificationField(IdentificationEnum.OperatorA));
            AddField(new IdentificationField(IdentificationEnum.OperatorB));
            AddField(new IdentificationField(IdentificationEnum.Comment));
            AddField(new IdentificationField(IdentificationEnum.CableId));
            AddField(new IdentificationField(IdentificationEnum.FiberId));
            AddField(new IdentificationField(IdentificationEnum.LocationA));
            AddField(new IdentificationField(IdentificationEnum.LocationB));
            AddField(new EnumIdentificationField(IdentificationEnum.Direction, LocationDirectionMappings));
            AddField(new IdentificationField(IdentificationEnum.ConnectorId));
            AddField(new IdentificationField(IdentificationEnum.Frame));
            AddField(new IdentificationField(IdentificationEnum.CustomFileName));

            // CreateMeasureIdentification passes false, so it keeps every field but gets none of
            // the six increments.
            if (!addIncrements) return;

            AddIncrement(IdentificationEnum.CableId);
            AddIncrement(IdentificationEnum.FiberId);
            AddIncrement(IdentificationEnum.LocationA);
            AddIncrement(IdentificationEnum.LocationB);
            AddIncrement(IdentificationEnum.ConnectorId);
            AddIncrement(IdentificationEnum.Frame);
        }
        /// <summary>
        /// Each string property reads or writes the Value of the field with the given id through
        /// GetField.
        /// </summary>
        public string JobId
        {
            get { return GetField(IdentificationEnum.JobId).Value; }
            set { GetField(IdentificationEnum.JobId).Value = value; }
        }

        public string Company
        {
            get { return GetField(IdentificationEnum.Company).Value; }
            set { GetField(IdentificationEnum.Company).Value = value; }
        }

        public string Customer
        {
            get { return GetField(IdentificationEnum.Customer).Value; }
            set { GetField(IdentificationEnum.Customer).Value = value; }
        }

        public string OperatorA
        {
            get { return GetField(IdentificationEnum.OperatorA).Value; }
            set { GetField(IdentificationEnum.OperatorA).Value = value; }
        }

        public string OperatorB
        {
            get { return GetField(IdentificationEnum.OperatorB).Value; }
            set { GetField(IdentificationEnum.OperatorB).Value = value; }
        }

        public string Comments
        {
            get { return GetField(IdentificationEnum.Comment).Value; }
            set { GetField(IdentificationEnum.Comment).Value = value; }
        }

        public string CableId
        {
            get { return GetField(IdentificationEnum.CableId).Value; }
            set { GetField(IdentificationEnum.CableId).Value = value; }
        }

        public string FiberId
        {
            get { return GetField(IdentificationEnum.FiberId).Value; }
            set { GetField(IdentificationEnum.FiberId).Value = value; }
        }

        /// <summary>
        /// Writes go through GeolocationIdentificationField, which also rewrites that field's
        /// string Value and raises its PropertyChanged.
        /// </summary>
        public GeoLocationModel Geolocation
        {
            get { return GeolocationField.Geolocation; }
            set { GeolocationField.Geolocation = value; }
        }

        public GeolocationIdentificationField GeolocationField
        {
            get { return GetField<GeolocationIdentificationField>(IdentificationEnum.Geolocation); }
        }

        public string LocationA
        {
            get { return GetField(IdentificationEnum.LocationA).Value; }
            set { GetField(IdentificationEnum.LocationA).Value = value; }
        }

        public string LocationB
        {
            get { return GetField(IdentificationEnum.LocationB).Value; }
            set { GetField(IdentificationEnum.LocationB).Value = value; }
        }

        /// <summary>
        /// Stored as the int EnumValue of the Direction field and cast to CableDirection on read.
        /// </summary>
        public CableDirection LocationDirection
        {
            get { return (CableDirection)GetField<EnumIdentificationField>(IdentificationEnum.Direction).EnumValue; }
            set { GetField<EnumIdentificationField>(IdentificationEnum.Direction).EnumValue = (int)value; }
        }

        public string ConnectorId
        {
            get { return GetField(IdentificationEnum.ConnectorId).Value; }
            set { GetField(IdentificationEnum.ConnectorId).Value = value; }
        }

        public string Frame
        {
            get { return GetField(IdentificationEnum.Frame).Value; }
            set { GetField(IdentificationEnum.Frame).Value = value; }

        }

        /// <summary>
        /// Backed by the HostSerialNumber field; the Probe properties below use the
        /// FipSerialNumber, FipModel and FipFirmwareversion fields.
        /// </summary>
        public string PlatformSerialNumber
        {
            get { return GetField(IdentificationEnum.HostSerialNumber).Value; }
            set { GetField(IdentificationEnum.HostSerialNumber).Value = value; }

        }

        public string PowerMeterSerialNumber
        {
            get { return GetField(IdentificationEnum.PowerMeterSerialNumber).Value; }
            set { GetField(IdentificationEnum.PowerMeterSerialNumber).Value = value; }
        }

        public string PowerMeterModel
        {
            get { return GetField(IdentificationEnum.PowerMeterModel).Value; }
            set { GetField(IdentificationEnum.PowerMeterModel).Value = value; }
        }

        public string ProbeSerialNumber
        {
            get { return GetField(IdentificationEnum.FipSerialNumber).Value; }
            set { GetField(IdentificationEnum.FipSerialNumber).Value = value; }
        }

        public string ProbeModel
        {
            get { return GetField(IdentificationEnum.FipModel).Value; }
            set { GetField(IdentificationEnum.FipModel).Value = value; }
        }

        public string ProbeFirmwareVersion
        {
            get { return GetField(IdentificationEnum.FipFirmwareversion).Value; }
            set { GetField(IdentificationEnum.FipFirmwareversion).Value = value; }
        }

        /// <summary>
        /// Both dates live in DateTimeIdentificationField instances and are read through their
        /// DateTime property, not the string Value.
        /// </summary>
        public DateTime InspectionDate
        {
            get { return GetField<DateTimeIdentificationField>(IdentificationEnum.InspectionDate).DateTime; }
            set { GetField<DateTimeIdentificationField>(IdentificationEnum.InspectionDate).DateTime = value; }

        }

        public DateTime AnalysisDate
        {
            get { return GetField<DateTimeIdentificationField>(IdentificationEnum.AnalysisDate).DateTime; }
            set { GetField<DateTimeIdentificationField>(IdentificationEnum.AnalysisDate).DateTime = value; }

        }

        public string AnalysisSoftwareVersion
        {
            get { return GetField(IdentificationEnum.AnalysisSoftwareVersion).Value; }
            set { GetField(IdentificationEnum.AnalysisSoftwareVersion).Value = value; }
        }

        /// <summary>
        /// True when JobId, Company or Customer is non-null and non-empty; the operators and
        /// comments are not checked.
        /// </summary>
        public bool HasJobInformation => !string.IsNullOrEmpty(JobId) || !string.IsNullOrEmpty(Company) || !string.IsNullOrEmpty(Customer);

        public bool HasCableInformation => !string.IsNullOrEmpty(CableId);

        public bool HasFiberInformation => !string.IsNullOrEmpty(FiberId) || !string.IsNullOrEmpty(LocationA) ||
                                           !string.IsNullOrEmpty(LocationB);

        /// <summary>
        /// Checks the host serial and the three probe values only; the power meter fields and
        /// AnalysisSoftwareVersion are not considered.
        /// </summary>
        public bool HasUnitInformation => !string.IsNullOrEmpty(PlatformSerialNumber) || !string.IsNullOrEmpty(ProbeSerialNumber)
                                          || !string.IsNullOrEmpty(ProbeModel) || !string.IsNullOrEmpty(ProbeFirmwareVersion);
        /// <summary>
        /// Same fields as CreateDefaultIdentification, but with increment support off and no
        /// increments added.
        /// </summary>
        public static FipIdentification CreateMeasureIdentification()
        {
            return new FipIdentification(false, DefaultSeparator, false);
        }

        /// <summary>
        /// The casts hold because GetAllFields and GetAllIncrements return IdentificationField and
        /// IdentificationIncrement lists, which implement the two interfaces.
        /// </summary>
        public static FipIdentification CreateAutonamingIdentification(BaseIdentification sourceIdentification)
        {
            return new FipIdentification(sourceIdentification.Separator, sourceIdentification.GetAllFields().Cast<IIdentificationField>(), sourceIdentification.GetAllIncrements().Cast<IIncrementField>());
        }
    }
}
