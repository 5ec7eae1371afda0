/*
 * Contract for a loaded measure file, exposing its file name, path, previous path, extension,
 * dirty flag, verdict, test configurations, identification and measure info. ChangeFilePath,
 * ChangeFileName and CommitChanges alter it, and as an IDisposable it is disposed by whoever holds
 * it.
 */
using System;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.Measures
{
    /// <summary>
    /// A measure file (.cmax2): its measure, identification, test configuration and file path.
    /// </summary>
    public interface ICmaxMeasure : IDisposable
    {
        string FileName { get; }

        string FilenameWithoutExtension { get; }

        string FilePath { get; }

        string PreviousFilePath { get; }

        string Extension { get; set; }

        bool IsDirty { get; }

        Verdict Result { get; }

        TestConfigurationsBase TestConfigurations { get; }

        FipIdentification Identification { get; }

        IMeasureInfo MeasureInfo { get; }

        MeasureConnector MeasureConnector { get; }

        void ChangeFilePath(string filePath);

        void ChangeFileName(string fileName);

        byte[] GetPreviewDrawableBytes();

        void CommitChanges();
    }
}
