/*
 * Fills a FipIdentification from test-flow identifier lists. Named job fields come from the job
 * list by fixed key strings, and a test identifier with the comment key overrides the comment.
 * Every other test identifier fills one custom field of the identification, and custom fields left
 * over after the identifiers run out are reset to the default name with an empty value.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipApp.TestFlow.TestFlow
{
    static class TestFlowIdentification
    {
        /// <summary>
        /// Maps identification fields to the key strings looked up in identifier lists.
        /// SetIdentification reads the JobId, Company, Customer, operator and comment entries.
        /// </summary>
        static readonly Dictionary<IdentificationEnum, string> tfmIdentifierMapping = new Dictionary<IdentificationEnum, string>()
        {
            { IdentificationEnum.JobId, "JobId"},
            { IdentificationEnum.Company, "Company"},
            { IdentificationEnum.Customer, "Customer"},
            { IdentificationEnum.OperatorA, "Operator A"},
            { IdentificationEnum.OperatorB , "Operator B"},
            { IdentificationEnum.Comments, "Comment"},
            { IdentificationEnum.CableId, "Cable ID"},
            { IdentificationEnum.FiberId, "Fiber ID"},
            { IdentificationEnum.LocationA, "Location A"},
            { IdentificationEnum.LocationB, "Location B"},
            { IdentificationEnum.Direction, "Direction"},
            { IdentificationEnum.ConnectorId, "Connector ID"},
            { IdentificationEnum.Frame, "Frame"}
        };

        public static void SetIdentification(FipIdentification identification, List<KeyValuePair<string, string>> testIdentifiers, List<KeyValuePair<string, string>> jobIdentifiers)
        {
            var customIdentifications = new Dictionary<string, string>();
            // A missing key gives null, because GetValueFromDictionary falls back to a default
            // pair. jobIdentifiers must be non-null, while testIdentifiers may be null.
            identification.Company = GetValueFromDictionary(jobIdentifiers, tfmIdentifierMapping[IdentificationEnum.Company]);
            identification.Customer = GetValueFromDictionary(jobIdentifiers, tfmIdentifierMapping[IdentificationEnum.Customer]);
            identification.JobId = GetValueFromDictionary(jobIdentifiers, tfmIdentifierMapping[IdentificationEnum.JobId]);
            identification.OperatorA = GetValueFromDictionary(jobIdentifiers, tfmIdentifierMapping[IdentificationEnum.OperatorA]);
            identification.OperatorB = GetValueFromDictionary(jobIdentifiers, tfmIdentifierMapping[IdentificationEnum.OperatorB]);
            identification.Comments = GetValueFromDictionary(jobIdentifiers, tfmIdentifierMapping[IdentificationEnum.Comments]);
            
            if (testIdentifiers != null)
            {
                foreach (var identifier in testIdentifiers)
                {
                    // A test-level comment replaces the job-level comment set above.
                    if (identifier.Key == tfmIdentifierMapping[IdentificationEnum.Comments])
                    {
                        identification.Comments = identifier.Value;
                    }
                    else
                    {
                        // Add throws on a duplicate key, so test identifiers other than the
                        // comment must have distinct keys.
                        customIdentifications.Add(identifier.Key, identifier.Value);
                    }
                }
            }

            // Each field consumes one remaining identifier. Example: with three custom fields and
            // two custom identifiers, the first two fields take one pair each and the third is
            // reset to AutoNamingNone with an empty value.
            foreach (var item in identification.GetCustomFields())
            {
                if (customIdentifications.Count > 0)
                {
                    FillCustomIdentification(item, customIdentifications);
                }
                else
                {
                    item.CustomIdentifier = Resources.AutoNamingNone;
                    item.Value = string.Empty;
                }
            }
        }

        private static string GetValueFromDictionary(List<KeyValuePair<string, string>> source, string key)
        {
            // On duplicate keys, the first matching pair wins.
            return source.FirstOrDefault(x => x.Key == key).Value;
        }

        private static void FillCustomIdentification(IdentificationField field, Dictionary<string, string> source)
        {
            if (source != null)
            {
                // Only the first enumerated key is taken. Removing it inside the loop is harmless
                // because the method returns before enumeration continues.
                foreach (var item in source.Keys)
                {
                    field.CustomIdentifier = item;
                    field.Value = source[item];
                    source.Remove(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Copies altitude, latitude, longitude, speed and vertical accuracy only when the
        /// properties carry a geolocation; otherwise the identification is left as is.
        /// </summary>
        private static void SetGeoLocation(FipIdentification identification, TestProperties testProperties)
        {
            if (testProperties.GeoLocation != null)
            {
                identification.Geolocation.Altitude = testProperties.GeoLocation.Altitude;
                identification.Geolocation.Latitude = testProperties.GeoLocation.Latitude;
                identification.Geolocation.Longitude = testProperties.GeoLocation.Longitude;
                identification.Geolocation.Speed = testProperties.GeoLocation.Speed;
                identification.Geolocation.VerticalAccuracy = testProperties.GeoLocation.VerticalAccuracy;
            }
        }
    }
}
