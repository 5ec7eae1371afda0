using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.Services
{
    /// <summary>
    /// Makes the images of the live video, of the fibers and of the connector.
    /// </summary>
    public interface IDrawingService
    {
        ICmaxDrawable GetLiveVideoImage(byte[] imageBytes);

        ICmaxDrawable GetLiveVideoImageFromJpeg(byte[] imageBytes, int imageSize, int offset);

        object GetLiveVideoReference(byte[] imageBytes);

        void UpdateLiveVideoReference(byte[] imageBytes);

        ICmaxDrawable ExtractFiberImage(MpoFiber fiber, ICmaxDrawable image, bool addWatermark);

        ICmaxDrawable CreateConnectorImage(MeasureConnector measure);
    }
}
