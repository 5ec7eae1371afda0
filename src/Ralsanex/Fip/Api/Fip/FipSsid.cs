/*
 * Parses a probe SSID of the form "FIP-4n5[B]:digits" into its name, probe type and serial number,
 * and records whether it matched.
 */
using System;
using System.Text.RegularExpressions;
using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.Api.Fip
{
    public class FipSsid
    {
        public static readonly FipSsid Empty = new FipSsid();
        /// <summary>
        /// For example, "FIP-425B:1234" gives group 1 "FIP-425B", group 2 "2" and group 3 "1234";
        /// the trailing B is optional.
        /// </summary>
        private static readonly Regex ssidRegEx = new Regex(@"^(FIP-4([123])5B?)\:(\d+)$", RegexOptions.Compiled);

        private static readonly ProbeType[] probeTypes = { ProbeType.FIP415B, ProbeType.FIP425B, ProbeType.FIP435B };

        private FipSsid()
        {
            Name = SerialNumber = Ssid = string.Empty;
        }

        public FipSsid(string ssid)
            : this()
        {
            // A null SSID leaves the empty defaults with IsValid false; a non-matching SSID keeps
            // its text but leaves the other fields empty.
            if (ssid != null)
            {
                Ssid = ssid;

                var match = ssidRegEx.Match(ssid);
                IsValid = match.Success;
                if (IsValid)
                {
                    Name = match.Groups[1].Value;
                    int p = Convert.ToInt32(match.Groups[2].Value);
                    // The digit 1, 2 or 3 indexes the array from zero, so "2" selects FIP425B.
                    ProbeType = probeTypes[p - 1];
                    SerialNumber = match.Groups[3].Value;
                }
            }
        }

        public bool IsValid { get; private set; }

        public string Ssid { get; private set; }

        public ProbeType ProbeType { get; private set; }

        public string Name { get; private set; }

        public string SerialNumber { get; private set; }
    }
}
