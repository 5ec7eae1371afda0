// Stand-in for the maker's report engine (Ralsanex.Mxp, the measure exchange files), written from the program's callers.
using System;
using System.Collections.Generic;

namespace Ralsanex.Mxp.Module.Common
{
    /// <summary>
    /// Unit of the distances written in the exchange files.
    /// </summary>
    public enum EDistanceUnit
    {
        Micrometer
    }

    /// <summary>
    /// The files made from a measure, by name: the XML summary and the images it names.
    /// </summary>
    public class Artifacts : Dictionary<string, byte[]>
    {
        /// <summary>
        /// Name of the XML summary among the files.
        /// </summary>
        public const string SummaryName = "summary.xml";

        public Artifacts() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    /// <summary>
    /// Writes the files of one kind of measure.
    /// </summary>
    public interface IArtifactsBuilder : IDisposable
    {
        void Build(Artifacts artifacts);
    }

    /// <summary>
    /// Gathers the files a builder makes from a measure.
    /// </summary>
    public class ArtifactsAggregator : IDisposable
    {
        private IArtifactsBuilder _builder;

        public ArtifactsAggregator(IArtifactsBuilder builder)
        {
            _builder = builder;
            Artifacts = new Artifacts();
            builder.Build(Artifacts);
        }

        public Artifacts Artifacts { get; }

        public void Dispose()
        {
            _builder?.Dispose();
            _builder = null;
        }
    }
}
