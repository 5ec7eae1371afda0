// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
using System;
using Ralsanex.Mxp.Module.Common;

namespace Ralsanex.Report.Module.Common.Providers
{
    /// <summary>
    /// Hands the files made from a measure (summary and images) to the report builders.
    /// </summary>
    public class ArtifactsProvider : IDisposable
    {
        private readonly Artifacts _artifacts = new Artifacts();

        public ArtifactsProvider(Artifacts artifacts)
        {
            foreach (var artifact in artifacts)
            {
                _artifacts[artifact.Key] = artifact.Value;
            }
        }

        /// <summary>
        /// The XML summary of the measure.
        /// </summary>
        public byte[] GetSummary()
        {
            return GetArtifact(Artifacts.SummaryName);
        }

        /// <summary>
        /// A file by its name, null when there is none.
        /// </summary>
        public byte[] GetArtifact(string name)
        {
            return name != null && _artifacts.TryGetValue(name, out var bytes) ? bytes : null;
        }

        public void Dispose()
        {
            _artifacts.Clear();
        }
    }
}
