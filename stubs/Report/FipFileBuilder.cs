// Stand-in for the maker's report engine (Ralsanex.Mxp, the measure exchange files), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Images;
using Ralsanex.Fip.Models;
using Ralsanex.Kernos.Optical;
using Ralsanex.Mxp.Module.Common;

namespace Ralsanex.Mxp.Module.Fip
{
    /// <summary>
    /// Writes the exchange files of a fiber inspection measure: an XML summary (identification, test configuration,
    /// verdict of the measure and of each fiber with its zones and criteria) and the PNG image of each fiber.
    /// </summary>
    public class FipFileBuilder : IArtifactsBuilder
    {
        public const string Pass = "Pass";
        public const string Fail = "Fail";
        public const string NotAnalyzed = "NotAnalyzed";

        private readonly OpticalData _data;
        private readonly IDictionary<string, string> _settings;

        public FipFileBuilder(OpticalData data, IDictionary<string, string> settings)
        {
            _data = data;
            _settings = settings ?? new Dictionary<string, string>();
        }

        public void Build(Artifacts artifacts)
        {
            var measures = _data?.Measures ?? new List<Measure>();
            var first = measures.FirstOrDefault(x => x is CmaxV2Measure || x is CmaxV2MultiMeasures3Images) ?? measures.FirstOrDefault();
            var multi = _data as CmaxV2MultiMeasures;
            var date = first?.DateTime ?? DateTime.Now;
            var offset = TimeSpan.FromTicks(ReadLong("TimeZoneTicks"));
            var summary = new XElement("FipSummary",
                new XAttribute("type", Read("Type") ?? string.Empty),
                new XAttribute("file", Read("FileName") ?? string.Empty),
                new XAttribute("distanceUnit", Read("DistanceUnit") ?? EDistanceUnit.Micrometer.ToString()),
                new XAttribute("date", new DateTimeOffset(DateTime.SpecifyKind(date, DateTimeKind.Unspecified), offset).ToString("o", CultureInfo.InvariantCulture)),
                new XAttribute("multiFiber", multi != null || first is CmaxV2MultiMeasures3Images));

            var fibers = new XElement("Fibers");
            for (var i = 0; i < measures.Count; i++)
            {
                if (measures[i] is CmaxV2Measure measure)
                {
                    var identifier = multi != null && i < multi.MeasuresInfo.Count ? multi.MeasuresInfo[i].Identifier : null;
                    fibers.Add(WriteFiber(artifacts, fibers.Elements().Count() + 1, identifier ?? measure.FiberInformation?.Id, measure));
                }
                else if (measures[i] is CmaxV2MultiMeasures3Images mpoMeasure)
                {
                    foreach (var fiber in mpoMeasure.FiberResults)
                    {
                        fibers.Add(WriteFiber(artifacts, fibers.Elements().Count() + 1, fiber));
                    }
                }
            }

            summary.Add(new XAttribute("verdict", GetGlobalVerdict(first, fibers)));
            summary.Add(WriteIdentification(first));
            summary.Add(WriteTestConfiguration(first, fibers.Elements().Count()));
            summary.Add(fibers);

            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
                {
                    new XDocument(summary).Save(writer);
                }

                artifacts[Artifacts.SummaryName] = stream.ToArray();
            }
        }

        public void Dispose()
        {
        }

        private static string GetGlobalVerdict(Measure first, XElement fibers)
        {
            if (first is CmaxV2MultiMeasures3Images mpoMeasure && mpoMeasure.GlobalResult.HasValue)
            {
                return ToVerdict(mpoMeasure.GlobalResult);
            }

            var verdicts = fibers.Elements().Select(x => (string)x.Attribute("verdict")).ToList();
            if (verdicts.Contains(Fail))
            {
                return Fail;
            }

            return verdicts.Count > 0 && verdicts.All(x => x == Pass) ? Pass : NotAnalyzed;
        }

        private static XElement WriteFiber(Artifacts artifacts, int index, string name, CmaxV2Measure measure)
        {
            var fiber = NewFiber(artifacts, index, name, measure.GetFipResult(), measure.ResultDrawingImage ?? measure.CapturedDrawingImage);
            var result = measure.AnalysisSetup?.Result;
            if (result != null && !Equals(result.AnalysisError, default(AnalysisError)))
            {
                fiber.Add(new XAttribute("error", result.AnalysisError));
            }

            foreach (var zone in measure.AnalysisSetup?.Zones.Where(x => x.IsVisible) ?? Enumerable.Empty<Zone>())
            {
                var completed = zone.Result != null && zone.Result.AnalysisCompleted;
                fiber.Add(WriteZone(zone.Name, zone.InternalDiameter, zone.ExternalDiameter, completed ? zone.Result.Pass : (bool?)null,
                    zone.IsDefectsAnalysisActive ? zone.DefectsCriteria : null, zone.IsScratchesAnalysisActive ? zone.ScratchesCriteria : null, completed));
            }

            return fiber;
        }

        private static XElement WriteFiber(Artifacts artifacts, int index, FiberResult fiberResult)
        {
            var analysis = fiberResult.MFAnalysisResults;
            var fiber = NewFiber(artifacts, index, fiberResult.Index.ToString(CultureInfo.InvariantCulture), analysis?.GetResult(), fiberResult.ResultImage ?? fiberResult.CapturedImage);
            if (analysis != null && !Equals(analysis.AnalysisError, default(AnalysisError)))
            {
                fiber.Add(new XAttribute("error", analysis.AnalysisError));
            }

            foreach (var zone in analysis?.FiberZoneAnalysisResults.Where(x => x.IsVisible) ?? Enumerable.Empty<FiberZoneAnalysisResult>())
            {
                fiber.Add(WriteZone(zone.Name, zone.InternalDiameter, zone.ExternalDiameter, zone.AnalysisCompleted ? zone.Pass : (bool?)null,
                    zone.IsDefectsAnalysisActive ? zone.Defects : null, zone.IsScratchesAnalysisActive ? zone.Scratches : null, zone.AnalysisCompleted));
            }

            return fiber;
        }

        private static XElement NewFiber(Artifacts artifacts, int index, string name, bool? verdict, DrawingImage image)
        {
            var fiber = new XElement("Fiber",
                new XAttribute("index", index),
                new XAttribute("name", string.IsNullOrEmpty(name) ? index.ToString(CultureInfo.InvariantCulture) : name),
                new XAttribute("verdict", ToVerdict(verdict)));
            var bytes = image?.GetBytes();
            if (bytes != null && bytes.Length > 0)
            {
                var imageName = string.Format(CultureInfo.InvariantCulture, "fiber{0}.png", index);
                artifacts[imageName] = bytes;
                fiber.Add(new XAttribute("image", imageName));
            }

            return fiber;
        }

        private static XElement WriteZone<TDefect, TScratch>(string name, double internalDiameter, double externalDiameter, bool? verdict,
            List<Criterion<TDefect>> defects, List<Criterion<TScratch>> scratches, bool completed)
            where TDefect : Imperfection
            where TScratch : Imperfection
        {
            var zone = new XElement("Zone",
                new XAttribute("name", name ?? string.Empty),
                new XAttribute("size", string.Format(CultureInfo.InvariantCulture, "{0:0.#} - {1:0.#} µm", internalDiameter, externalDiameter)),
                new XAttribute("verdict", ToVerdict(verdict)));
            foreach (var criterion in defects ?? new List<Criterion<TDefect>>())
            {
                zone.Add(WriteCriterion("Defects", criterion.MinimumSize, criterion.MaximumSize, criterion.ToleranceCount,
                    criterion.Results.Imperfections.Count, completed ? criterion.Results.Pass : (bool?)null));
            }

            foreach (var criterion in scratches ?? new List<Criterion<TScratch>>())
            {
                zone.Add(WriteCriterion("Scratches", criterion.MinimumSize, criterion.MaximumSize, criterion.ToleranceCount,
                    criterion.Results.Imperfections.Count, completed ? criterion.Results.Pass : (bool?)null));
            }

            return zone;
        }

        private static XElement WriteCriterion(string kind, double minimumSize, double maximumSize, int toleranceCount, int count, bool? verdict)
        {
            // Criteria sizes are in meters, written in micrometers.
            var range = double.IsInfinity(maximumSize)
                ? string.Format(CultureInfo.InvariantCulture, "≥ {0:0.#} µm", minimumSize * 1e6)
                : string.Format(CultureInfo.InvariantCulture, "{0:0.#} - {1:0.#} µm", minimumSize * 1e6, maximumSize * 1e6);
            return new XElement("Criterion",
                new XAttribute("kind", kind),
                new XAttribute("range", range),
                new XAttribute("tolerance", toleranceCount == int.MaxValue ? "Any" : toleranceCount.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("count", count),
                new XAttribute("verdict", ToVerdict(verdict)));
        }

        private static XElement WriteIdentification(Measure measure)
        {
            var identification = new XElement("Identification");
            if (measure == null)
            {
                return identification;
            }

            void Add(string section, string name, object value)
            {
                var text = value?.ToString();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    identification.Add(new XElement("Field", new XAttribute("section", section), new XAttribute("name", name), new XAttribute("value", text)));
                }
            }

            var unit = measure.UnitInformationProbe;
            Add("General", "Instrument", unit?.ModelName);
            Add("General", "Instrument serial number", unit?.SerialNumber);
            Add("General", "Probe", unit?.ProbeName);
            Add("General", "Probe serial number", unit?.ProbeSerialNumber);
            Add("General", "Probe firmware", unit?.ProbeFirmwareVersion);
            Add("General", "Analysis software", measure.AnalysisSoftwareVersion);
            Add("Locations", "Location", measure.LocationInformation?.Name);
            Add("Locations", "Location A", measure.FiberInformation?.LocationA);
            Add("Locations", "Location B", measure.FiberInformation?.LocationB);
            if (measure.FiberInformation != null && measure.FiberInformation.LocationsDirection != LocationsDirection.None)
            {
                Add("Locations", "Direction", measure.FiberInformation.LocationsDirection);
            }

            if (measure.GeoPosition != null)
            {
                Add("Locations", "GPS", string.Format(CultureInfo.InvariantCulture, "{0:0.######}, {1:0.######}", measure.GeoPosition.Latitude, measure.GeoPosition.Longitude));
            }

            Add("Identifiers", "Job ID", measure.JobInformation?.Id);
            Add("Identifiers", "Company", measure.JobInformation?.CompanyName);
            Add("Identifiers", "Customer", measure.JobInformation?.CustomerName);
            Add("Identifiers", "Cable ID", measure.CableInformation?.Id);
            Add("Identifiers", "Fiber ID", measure.FiberInformation?.Id);
            Add("Identifiers", "Connector ID", measure.ConnectorId);
            Add("Identifiers", "Frame", measure.Frame);
            Add("Identifiers", "Operator A", measure.OperatorA);
            Add("Identifiers", "Operator B", measure.OperatorB);
            foreach (var customId in measure.FipCustomIDList.OrderBy(x => x.Level))
            {
                Add("Identifiers", customId.Name, customId.Value);
            }

            Add("Identifiers", "Comment", measure.Comment);
            return identification;
        }

        private static XElement WriteTestConfiguration(Measure measure, int fiberCount)
        {
            var setupBase = (measure as CmaxV2Measure)?.AnalysisSetupBase ?? (measure as CmaxV2MultiMeasures3Images)?.AnalysisSetupBase;
            var setup = setupBase as AnalysisSetup;
            var configuration = new XElement("TestConfiguration", new XAttribute("name", setup?.Name ?? string.Empty));
            if (setupBase == null)
            {
                return configuration;
            }

            void Add(string name, object value)
            {
                configuration.Add(new XElement("Parameter", new XAttribute("name", name), new XAttribute("value", value?.ToString() ?? string.Empty)));
            }

            Add("Connector", setupBase.ConnectorType.AsString() + " " + setupBase.ConnectorSubType);
            Add("Tip", setupBase.Tip);
            Add("Fiber type", setupBase.FiberType);
            Add("Cladding", string.Format(CultureInfo.InvariantCulture, "{0} µm", setupBase.CladdingSize));
            if (setup != null)
            {
                Add("Polishing", setup.PolishingType);
                Add("Standard", setup.FipThresholdStandard);
                Add("Sensitivity", setup.AnalysisSensitivityMode);
                Add("Zones", setup.Zones.Count);
            }

            Add("Fibers", fiberCount);
            return configuration;
        }

        private static string ToVerdict(bool? verdict)
        {
            return verdict.HasValue ? (verdict.Value ? Pass : Fail) : NotAnalyzed;
        }

        private string Read(string key)
        {
            return _settings.TryGetValue(key, out var value) ? value : null;
        }

        private long ReadLong(string key)
        {
            return long.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }
    }
}
