/*
 * Turns a probe malfunction code into "Error N" and "Warning N" strings. Critical errors are
 * reported on every call. Warnings are added at most once per 60 seconds, measured with
 * Environment.TickCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Fip
{
    internal class ProbeErrorCodeInterpreter : IProbeErrorCodeInterpreter
    {
        private const int WarningDelayMs = 60000;

        public int _lastWaringTick;

        public string[] ConvertErrorCode(int errorCode, out bool criticalError)
        {
            criticalError = false;
            var malfunctionCode = (MalfunctionCode)errorCode;

            // Ok yields null rather than an empty array.
            if (malfunctionCode == MalfunctionCode.Ok)
                return null;

            var response = new List<string>();

            var errorCodes = malfunctionCode.ToCriticalErrorCodes();
            response.AddRange(errorCodes.Select(error => "Error " + (int)error));

            var warnings = malfunctionCode.ToWarningCodes();
            // With _lastWaringTick 60000 and TickCount 130000, the warnings are added and 130000
            // is stored, so a call at 150000 leaves them out.
            if (warnings.Length > 0 && (_lastWaringTick + WarningDelayMs <= Environment.TickCount))
            {
                _lastWaringTick = Environment.TickCount;
                response.AddRange(warnings.Select(warning => "Warning " + (int)warning));
            }

            // The flag depends only on critical errors, so a code with only warnings returns
            // false.
            if (errorCodes.Length > 0)
                criticalError = true;

            return response.ToArray();
        }
    }
}
