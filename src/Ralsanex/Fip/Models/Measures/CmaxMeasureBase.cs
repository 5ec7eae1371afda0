/*
 * Abstract base for a Cmax measure, built around an IMeasureInfo, a test configuration set and a
 * fresh measure identification made in the constructor. A measure counts as unsaved when its own
 * flag or its identification reports changes. A new capture starts unsaved, and CommitChanges
 * marks it saved again. Dispose releases the identification and the measure info. The extension
 * methods classify a measure by the interface it implements.
 */
using System;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.Results;

namespace Ralsanex.Fip.Models.Measures
{
    public abstract class CmaxMeasureBase : ICmaxMeasure, IDisposable
    {
		private readonly bool _isCapture;

		/// <summary>
		/// Subclasses set this to mark their own changes; only CommitChanges clears it here.
		/// </summary>
		protected bool _isDirty;

        public bool IsCapture
        {
            get { return _isCapture; }
        }

        public abstract string FileName
        {
            get;
        }

		public abstract string FilenameWithoutExtension
		{
			get;
		}

		public bool IsDirty
		{
            // True while either this measure or its identification holds uncommitted edits.
            get { return _isDirty || Identification.IsDirty; }
		}

        public Verdict Result 
        { 
            // Reads through MeasureInfo, so it needs a measure that has not been disposed, because
            // Dispose sets MeasureInfo to null.
            get { return MeasureInfo.Connector.GlobalResult; }
        }

        public TestConfigurationsBase TestConfigurations { get; protected set; }

        public FocusLikeliness FocusQuality { get; set; }

        public int FocusLevel { get; set; }

        public Magnification Magnification { get; set; }

        public string FilePath { get; protected set; }

        public string PreviousFilePath { get; protected set; }

		public FipIdentification Identification { get; protected set; }

		public abstract void ChangeFilePath(string filePath);

		public abstract void ChangeFileName(string fileName);

        public IMeasureInfo MeasureInfo { get; private set; }

        public abstract MeasureResult GetMeasureResult();

        public MeasureConnector MeasureConnector
        {
            get { return MeasureInfo.Connector; }
        }

        public abstract bool HasOriginalMeasure { get; }

        public abstract bool HasOpmMeasure { get; }

        public abstract byte[] GetPreviewDrawableBytes();

		public string Extension { get; set; }

        protected CmaxMeasureBase(IMeasureInfo measureInfo, TestConfigurationsBase testConfigurations, bool isCapture)
        {
            MeasureInfo = measureInfo;
            TestConfigurations = testConfigurations;
            Identification = FipIdentification.CreateMeasureIdentification();

			_isCapture = isCapture;
			// A new capture starts dirty so it counts as unsaved until CommitChanges, while a
			// loaded measure starts clean.
			_isDirty = _isCapture;
        }

        public virtual void Dispose()
        {
            if (Identification != null)
            {
                Identification.Dispose();
            }

            if (MeasureInfo != null)
            {
                ((IDisposable)MeasureInfo).Dispose();
                // Nulling the reference makes a second Dispose skip this block.
                MeasureInfo = null;
            }

            TestConfigurations = null;
        }

        public void CommitChanges()
        {
            Identification.CommitChanges();

            // The identification commits first, then the pending old path and the dirty flag are
            // cleared.
            PreviousFilePath = null;
            _isDirty = false;
        }
    }

    public static class CmaxMeasureExtensions
    {
        public static bool IsCmax3CapturesMeasure(this ICmaxMeasure measure)
        {
            // A measure counts as a Cmax3 captures measure purely by implementing ICmaxMpoMeasure.
            return measure is ICmaxMpoMeasure;
        }

        public static bool IsMicrometricMeasure(this ICmaxMeasure measure)
        {
            return measure is ICmaxMicrometricMeasure;
        }
    }
}
