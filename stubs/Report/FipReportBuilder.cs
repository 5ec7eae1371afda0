// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
using System;
using System.Collections.Generic;
using System.IO;
using Ralsanex.Report.Module.Common.Interfaces;
using Ralsanex.Report.Module.Common.Metadata;
using Ralsanex.Report.Module.Common.Providers;

namespace Ralsanex.Report.Module.Fip
{
    /// <summary>
    /// Makes the report of a fiber inspection measure from its summary and images, laid out by a generator (PDF).
    /// </summary>
    public class FipReportBuilder
    {
        private readonly MetaData _metadata;
        private readonly IReportGenerator _generator;

        public FipReportBuilder(MetaData metadata, IReportGenerator generator)
        {
            _metadata = metadata;
            _generator = generator;
        }

        /// <summary>
        /// The report files by name (the measure's name with the generator's extension).
        /// </summary>
        /// <param name="provider">The summary and images of the measure.</param>
        /// <param name="error">Why no report was made, null when it was.</param>
        public Dictionary<string, byte[]> ProduceReport(ArtifactsProvider provider, out string error)
        {
            error = null;
            var files = new Dictionary<string, byte[]>();
            try
            {
                var document = FipReportContent.Read(provider, _metadata, _metadata as FipMetadata);
                var name = Path.GetFileNameWithoutExtension(document.FileName ?? string.Empty);
                files[(string.IsNullOrEmpty(name) ? "report" : name) + _generator.Extension] = _generator.Generate(document);
            }
            catch (Exception exception)
            {
                error = exception.Message;
            }

            return files;
        }
    }
}
