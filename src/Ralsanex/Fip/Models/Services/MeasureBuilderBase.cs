/*
 * Base for measure builders that keeps the constructor dependency and the measure info for
 * subclasses, and offers a helper that reads capture parameters with a fallback.
 */
using System;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Services
{
    public abstract class MeasureBuilderBase : NotifierObject, IMeasureBuilder
    {
        protected readonly IMeasureContructor MeasureContructor;
        protected readonly IMeasureInfo MeasureInfo;

        protected MeasureBuilderBase(IMeasureContructor measureContructor, IMeasureInfo measureInfo)
        {
            MeasureContructor = measureContructor;
            MeasureInfo = measureInfo;
        }

        protected T GetCaptureParametersValue<T>(Func<CaptureParameters, T> func, T valueIfNull)
        {
            var parameters = MeasureInfo.CaptureParameters;
            // When no capture parameters exist, func is never invoked and valueIfNull is returned,
            // so callers get a default without null checks.
            return parameters == null ? valueIfNull : func.Invoke(parameters);
        }
    }
}
