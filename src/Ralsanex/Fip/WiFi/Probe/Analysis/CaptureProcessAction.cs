/*
 * Runs a capture or analysis for a command through the analyzer factory and turns any exception
 * into a logged false result, so callers only see success or failure.
 */
using System;
using Ralsanex.Fip.WiFi.Probe.Buffer;
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Fip.Api.Analyzer;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.WiFi;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.WiFi.Probe.Analysis
{
    internal class CaptureProcessAction
    {
		private readonly AnalyzerFactory _analyzer;

		public CaptureProcessAction(AnalyzerFactory analyzer)
		{
			this._analyzer = analyzer;
		}

		public bool Update(CaptureCommandValue commandValue)
		{
			try
			{
				_analyzer.CaptureOrAnalyze(commandValue);
				return true;
			}
			catch(Exception e)
			{
				Log.LogException(this, e);
				return false;
			}
        }
    }
}
