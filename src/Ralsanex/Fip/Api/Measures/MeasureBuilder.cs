/*
 * Measure builder that passes the constructor and measure info to its base class and keeps the
 * connection info for subclasses, which read it through the protected ConnectionInfo field.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Results;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Kernos.Optical;
using Ralsanex.Mvvm;
using Ralsanex.Fip.Extensions;

namespace Ralsanex.Fip.Api.Measures
{
    public class MeasureBuilder : MeasureBuilderBase
    {
        #region Fields

        protected readonly ConnectionInfoBase ConnectionInfo;

        #endregion

        #region Constructor

        public MeasureBuilder(IMeasureContructor measureContructor, IMeasureInfo measureInfo, ConnectionInfoBase connectionInfo)
            : base(measureContructor, measureInfo)
        {
            this.ConnectionInfo = connectionInfo;
        }

        #endregion
    }
}
