/*
 * Declares a share model subclass that adds nothing to ShareFileModel.
 */
using Ralsanex.Fip.Models.Measures;

namespace FipMobile.Sharing
{
    public class MpoShareFileModel : ShareFileModel
    {
        public MpoShareFileModel()
        {
        }
    }
}
