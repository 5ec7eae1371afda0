/*
 * Copies identification data between a FipIdentification and CmaxV2 measures in both directions.
 * The public overloads for each concrete measure type forward to two private generic methods,
 * which accept any Measure that also implements ICmaxMeasureInformation. Writing into a measure
 * creates any missing sub-objects, while reading from a measure skips whichever ones are null. On
 * mobile platforms, the platform serial number is never copied in either direction. Custom fields
 * are matched by comparing a field's Id with an entry's OriginalField. The two Convert methods
 * translate between the CableDirection and LocationsDirection enums.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Serialization;
using Ralsanex.Kernos.Optical;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Measures
{
    /// <summary>
    /// Common method to handle Identifications.
    /// </summary>
    public static class IdentificationExtensions
    {
        /// <summary>
        /// Set identification to a measure.
        /// </summary>
        /// <param name="measure">Measure.</param>
        /// <param name="identification">Identification.</param>
        public static void SetIdentification(this CmaxV2Measure measure, FipIdentification identification)
        {
            // Passes the measure's own configuration list, so the field order is written back into
            // that measure's custom ID configuration as well as into its custom IDs.
            SetIdentification(measure, identification, measure.FipCustomIDConfigurationList);
        }

        /// <summary>
        /// Set identification to a measure.
        /// </summary>
        /// <param name="measure">Measure.</param>
        /// <param name="identification">Identification.</param>
        public static void SetIdentification(this CmaxV2MultiMeasures3Images measure, FipIdentification identification)
        {
            SetIdentification(measure, identification, measure.FipCustomIDConfigurationList);
        }

        /// <summary>
        /// Set identification to a measure.
        /// </summary>
        /// <param name="measure">Measure.</param>
        /// <param name="identification">Identification.</param>
        /// <param name="fipCustomIdConfigurationList">Custom ID.</param>
        private static void SetIdentification<T>(this T measure, FipIdentification identification, List<FipCustomIDConfiguration> fipCustomIdConfigurationList)
            where T : Ralsanex.Kernos.Optical.Measure, ICmaxMeasureInformation
        {
            // Missing sub-objects are created rather than skipped, so this write path can always
            // store the fields that follow.
            if (measure.JobInformation == null)
            {
                measure.JobInformation = new JobInformation();
            }

            measure.JobInformation.Id = identification.JobId;
            measure.JobInformation.CompanyName = identification.Company;
            measure.JobInformation.CustomerName = identification.Customer;
            measure.OperatorA = identification.OperatorA;
            measure.OperatorB = identification.OperatorB;
            measure.Comment = identification.Comments;

            if (measure.CableInformation == null)
            {
                measure.CableInformation = new CableInformation();
            }

            measure.CableInformation.Id = identification.CableId;

            if (measure.FiberInformation == null)
            {
                measure.FiberInformation = new FiberInformation();
            }

            measure.FiberInformation.Id = identification.FiberId;
            measure.FiberInformation.LocationA = identification.LocationA;
            measure.FiberInformation.LocationB = identification.LocationB;
            // Unidirectional is stored as Downstream instead of going through Convert. A later
            // GetIdentification therefore reports Downstream, while Upstream and Downstream keep
            // their values after the round trip. Any value outside the three cases reaches
            // Convert, which throws ArgumentOutOfRangeException.
            measure.FiberInformation.LocationsDirection = identification.LocationDirection == CableDirection.Unidirectional
                ? LocationsDirection.Downstream
                : identification.LocationDirection.Convert();

            measure.ConnectorId = identification.ConnectorId;
            measure.Frame = identification.Frame;

            if (measure.UnitInformationProbe == null)
            {
                measure.UnitInformationProbe = new UnitInformationProbe();
            }

            // On a mobile platform, the measure's existing SerialNumber is kept. The probe fields
            // below are still overwritten.
            if (!RunningDevice.Current.PlatformType.IsMobile())
            {
                measure.UnitInformationProbe.SerialNumber = identification.PlatformSerialNumber;
            }

            measure.UnitInformationProbe.ProbeSerialNumber = identification.ProbeSerialNumber;
            measure.UnitInformationProbe.ProbeName = identification.ProbeModel;
            measure.UnitInformationProbe.ProbeFirmwareVersion = identification.ProbeFirmwareVersion;
            measure.DateTime = identification.InspectionDate;
            measure.AnalysisDate = identification.AnalysisDate;
            measure.AnalysisSoftwareVersion = identification.AnalysisSoftwareVersion;
            // A geolocation on the identification replaces the measure's position. If the
            // identification has none, the measure keeps its position.
            if (identification.Geolocation != null)
            {
                measure.GeoPosition = identification.Geolocation.ToGeoCoordinate();
            }

            // Runs after the assignment above, so the identification receives the measure's
            // position whenever one exists. That is either the converted copy of its own value or
            // the position the measure already held.
            if (measure.GeoPosition != null)
            {
                identification.Geolocation = measure.GeoPosition.ToGeoLocation();
            }

            var customIdList = measure.FipCustomIDList;
            var configList = fipCustomIdConfigurationList;

            // For each custom field, only the first custom ID and the first configuration entry
            // whose OriginalField equals the field's Id are updated. Fields with no match are
            // ignored, and no entries are added to either list.
            foreach (var field in identification.GetCustomFields())
            {
                var id = customIdList.FirstOrDefault(x => x.OriginalField == field.Id);
                if (id != null)
                {
                    id.Name = field.CustomIdentifier;
                    id.Value = field.Value;
                    id.Level = field.Order;
                }

                var config = configList.FirstOrDefault(x => x.OriginalField == field.Id);
                if (config != null)
                {
                    config.Level = field.Order;
                }
            }
        }

        /// <summary>
        /// Get identification from a measure.
        /// </summary>
        /// <param name="measure">Measure.</param>
        /// <param name="identification">Identification.</param>
        /// <param name="data">OpticalData.</param>
        public static void GetIdentification(this CmaxV2Measure measure, FipIdentification identification, OpticalData data)
        {
            // Fills the common fields first. The power-meter serial number and model then come
            // from UnitA of the first power-meter measure, and only when such a measure exists and
            // the platform is not mobile. Otherwise those two identification fields are left as
            // they were.
            GetIdentification(measure, identification);
            if (data.HasPowerMeterMeasure() && !RunningDevice.Current.PlatformType.IsMobile())
            {
                identification.PowerMeterSerialNumber = data.PMMeasures[0].UnitA.SerialNumber;
                identification.PowerMeterModel = data.PMMeasures[0].UnitA.ModelName;
            }
        }

        /// <summary>
        /// Get identification from a measure.
        /// </summary>
        /// <param name="measure">Measure.</param>
        /// <param name="identification">Identification.</param>
        public static void GetIdentification(this CmaxV2MultiMeasures3Images measure, FipIdentification identification)
        {
            // The explicit type argument selects the private generic method. Without it, overload
            // resolution would prefer this equally matching non-generic overload and call it
            // again.
            GetIdentification<CmaxV2MultiMeasures3Images>(measure, identification);
        }

        /// <summary>
        /// Get identification from a measure.
        /// </summary>
        /// <param name="measure">Measure.</param>
        /// <param name="identification">Identification.</param>
        public static void GetIdentification(this CmaxV2MultiMeasures measure, FipIdentification identification)
        {
            // Reads only the first CmaxV2 measure in the collection and ignores the rest. At least
            // one such measure must be present.
            GetIdentification(measure.GetAllCmaxV2()[0], identification);
        }
        /// <summary>
        /// Get identification from a measure.
        /// </summary>
        /// <param name="measure">Measure.</param>
        /// <param name="identification">Identification.</param>
        private static void GetIdentification<T>(this T measure, FipIdentification identification)
            where T : Ralsanex.Kernos.Optical.Measure, ICmaxMeasureInformation
        {
            // Unlike SetIdentification, a null sub-object leaves the matching identification
            // fields untouched. Plain members such as OperatorA, Comment, ConnectorId and the
            // dates are copied unconditionally, even when they are null.
            if (measure.JobInformation != null)
            {
                identification.JobId = measure.JobInformation.Id;
                identification.Company = measure.JobInformation.CompanyName;
                identification.Customer = measure.JobInformation.CustomerName;
            }

            identification.OperatorA = measure.OperatorA;
            identification.OperatorB = measure.OperatorB;
            identification.Comments = measure.Comment;

            if (measure.CableInformation != null)
            {
                identification.CableId = measure.CableInformation.Id;
            }

            if (measure.FiberInformation != null)
            {
                identification.FiberId = measure.FiberInformation.Id;
                identification.LocationA = measure.FiberInformation.LocationA;
                identification.LocationB = measure.FiberInformation.LocationB;
                // Convert maps Downstream and Upstream back unchanged. Unidirectional is also
                // mapped, although SetIdentification never stores it.
                identification.LocationDirection = measure.FiberInformation.LocationsDirection.Convert();
            }

            identification.ConnectorId = measure.ConnectorId;
            identification.Frame = measure.Frame;

            if (measure.UnitInformationProbe != null)
            {
                // On a mobile platform, the identification keeps its previous
                // PlatformSerialNumber.
                if (!RunningDevice.Current.PlatformType.IsMobile())
                {
                    identification.PlatformSerialNumber = measure.UnitInformationProbe.SerialNumber;
                }

                identification.ProbeSerialNumber = measure.UnitInformationProbe.ProbeSerialNumber;
                identification.ProbeModel = measure.UnitInformationProbe.ProbeName;
                identification.ProbeFirmwareVersion = measure.UnitInformationProbe.ProbeFirmwareVersion;
            }

            identification.InspectionDate = measure.DateTime;
            identification.AnalysisDate = measure.AnalysisDate;
            identification.AnalysisSoftwareVersion = measure.AnalysisSoftwareVersion;
            // When the measure has no position, the identification keeps whatever geolocation it
            // already had.
            if (measure.GeoPosition != null)
            {
                identification.Geolocation = measure.GeoPosition.ToGeoLocation();
            }

            // Matching runs in the opposite direction from SetIdentification: each custom ID of
            // the measure looks up the first identification field whose Id equals its
            // OriginalField. Only the name and value are copied back, and the field's Order is not
            // taken from the entry's Level. Custom IDs without a matching field are skipped.
            var customIdList = measure.FipCustomIDList;
            var list = identification.GetCustomFields();
            foreach (var field in customIdList)
            {
                var id = list.FirstOrDefault(x => x.Id == field.OriginalField);
                if (id != null)
                {
                    id.CustomIdentifier = field.Name;
                    id.Value = field.Value;
                }
            }
        }

        /// <summary>
        /// Convert from CableDirection to LocationsDirection.
        /// </summary>
        /// <param name="direction">CableDirection.</param>
        /// <returns>LocationsDirection.</returns>
        public static LocationsDirection Convert(this CableDirection direction)
        {
            // Maps each of the three members to the member of the same name. Any other value, such
            // as an integer cast to the enum, throws ArgumentOutOfRangeException naming
            // "direction".
            switch (direction)
            {
                case CableDirection.Unidirectional:
                    return LocationsDirection.Unidirectional;
                case CableDirection.Downstream:
                    return LocationsDirection.Downstream;
                case CableDirection.Upstream:
                    return LocationsDirection.Upstream;
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }
        }

        /// <summary>
        /// Convert from LocationsDirection to CableDirection.
        /// </summary>
        /// <param name="direction">LocationsDirection.</param>
        /// <returns>CableDirection.</returns>
        public static CableDirection Convert(this LocationsDirection direction)
        {
            // The exact inverse of the CableDirection overload. For the three defined members,
            // converting one way and then back returns the starting value.
            switch (direction)
            {
                case LocationsDirection.Unidirectional:
                    return CableDirection.Unidirectional;
                case LocationsDirection.Downstream:
                    return CableDirection.Downstream;
                case LocationsDirection.Upstream:
                    return CableDirection.Upstream;
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }
        }
    }
}
