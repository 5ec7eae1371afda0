using System;
using System.ComponentModel;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Fip.ViewModels.Controllers
{
    /// <summary>
    /// Bit flags whose values combine, e.g. Complete | ForceSave = 3. New values must be unused
    /// powers of two.
    /// </summary>
    [Flags]
    public enum CaptureCompletionFlags
    {
        /// <summary>
        /// None (0) is the empty combination. Test bits with HasFlag or a mask rather than
        /// equality.
        /// </summary>
        None = 0,
        Complete = 1,
        ForceSave = 2,
    }

    /// <summary>
    /// Presenter for the given probe type
    /// </summary>
    public interface IProbeController: INotifyPropertyChanged
    {
        ConnectorType Connector { get; }

        FipDescriptor Descriptor { get; }

        /// <summary>
        /// Start the videostream
        /// </summary>
        /// <returns><c>true</c> if the video stream was started successfully; otherwise <c>false</c></returns>
        bool StartLiveVideo();

        /// <summary>
        /// Pause or unpause the video stream
        /// </summary>
        void Pause(bool pause);

        /// <summary>
        /// Can capture the sample
        /// </summary>
        bool CanCapture(FipSample sample);

        /// <summary>
        /// Capture the current image
        /// </summary>
        /// <returns><c>true</c> if the image is actually captured; otherwise <c>false</c></returns>
        bool Capture(bool fromProbeButton);

        /// <summary>
        /// Indicate the image should be saved.
        /// </summary>
        void CaptureComplete(CaptureCompletionFlags completionFlags);
    }
}
