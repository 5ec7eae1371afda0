/*
 * Turns an MpoFiber into a disposable ICmaxDrawable, either as a result image or as a virtual
 * result image.
 */
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.Services
{
    public interface IMeasureContructor
    {
        ICmaxDrawable CreateResultImage(MpoFiber fiber);

        ICmaxDrawable CreateVirtualResultImage(MpoFiber fiber);
    }
}
