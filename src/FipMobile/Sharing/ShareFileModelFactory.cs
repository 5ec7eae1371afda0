/*
 * Creates share models for files and maps them back to a connector type. MPO content gets an
 * MpoShareFileModel and everything else a plain ShareFileModel.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Measures;

namespace FipMobile.Sharing
{
    public abstract class ShareFileModelFactory
    {
        public static ShareFileModel Create(ICmaxMeasure measure)
        {
            // Only the file path is set here; delete-after-sharing and the HTML content keep their
            // defaults.
            return measure is ICmaxMpoMeasure
                ? new MpoShareFileModel { FilePath = measure.FilePath }
                : new ShareFileModel { FilePath = measure.FilePath };
        }

        public static ShareFileModel Create(KeyValuePair<string, ConnectorType> fileToShare,
            bool mustDeleteFileAfterSharing)
        {
            return Create(fileToShare, mustDeleteFileAfterSharing, string.Empty);
        }
        
        public static ShareFileModel Create(KeyValuePair<string,ConnectorType> fileToShare,
            bool mustDeleteFileAfterSharing, string htmlContent)
        {
            // The pair's key is the file path and its value is the connector type. IsMf() on that
            // type picks the MPO model.
            ShareFileModel shareFileModel = fileToShare.Value.IsMf()
                ? new MpoShareFileModel()
                : new ShareFileModel();

            shareFileModel.FilePath = fileToShare.Key;
            shareFileModel.MustDeleteFileAfterSharing = mustDeleteFileAfterSharing;
            shareFileModel.HtmlContent = htmlContent;
            return shareFileModel;
        }

        public static ConnectorType GetConnectorType(ShareFileModel shareFileModel)
        {
            // Any MpoShareFileModel maps to Mpo and every other model to CMax, so the exact
            // connector type passed to Create is not stored.
            return shareFileModel is MpoShareFileModel
                ? ConnectorType.Mpo
                : ConnectorType.CMax;
        }
    }
}
