/*
 * Supplies the Wi-Fi probe firmware package embedded in the assembly and classifies a probe's
 * firmware version against the supported range. GetFirmwareBytes finds the manifest resource whose
 * name ends with DataWifi.zip and reads the whole of it into a byte array. GetCompatibilityStatus
 * compares the probe version with the minimum and maximum supported versions. From that it decides
 * whether the firmware or the software should be updated, and whether the update is minor or
 * major.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
  public class WiFiFirmwareValidatorBase
  {
    public static readonly Version MinimumFirmwareVersionForDualChannel = new Version(6, 11, 0, 61);
    public static readonly Version MinimumFirmwareVersionForPolarity = new Version(6, 5, 0, 40);
    public static readonly Version MinimumFirmwareVersionForARCoated = new Version(6, 9, 0, 51);
    public static readonly Version MinimumFirmwareVersionForOptions = new Version(6, 9, 0, 51);
    public static readonly Version MinimumFirmwareVersionForAutonomous = new Version(6, 4, 0, 22);

    public static readonly Version MinFirmwareVersionSupported = new Version(6, 0, 0, 4);
    public static readonly Version MaxFirmwareVersionSupported = new Version(6, 14, 0, 75);

    readonly Version _minWiFiE2000VersionSupported;

    public WiFiFirmwareValidatorBase()
    {
      _minWiFiE2000VersionSupported = new Version(6, 0, 0, 6);
    }

    public byte[] GetFirmwareBytes()
    {
      using (Stream stream = GetStream(Assembly.GetExecutingAssembly(), "DataWifi.zip"))
      {
        using (MemoryStream memoryStream = new MemoryStream())
        {
          stream.CopyTo(memoryStream);

          return memoryStream.ToArray();
        }
      }
    }

    private Stream GetStream(Assembly assembly, string value)
    {
      // If no resource name matches, resourceName is null and GetManifestResourceStream throws
      // ArgumentNullException.
      string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(value));
      Stream stream = assembly.GetManifestResourceStream(resourceName);

      if (stream == null)
      {
        return null;
      }

      // Rewinds to the start so the caller copies the whole resource.
      stream.Position = 0;

      return stream;
    }

    public FipCompatibilityStatus GetCompatibilityStatus(Version probeVersion)
    {
      if (probeVersion == MaxFirmwareVersionSupported)
      {
        return FipCompatibilityStatus.Compatible;
      }

      if (probeVersion < MaxFirmwareVersionSupported) // firmware need to be upgrade
      {
        if (MinFirmwareVersionSupported > probeVersion)
        {
          return FipCompatibilityStatus.FirmwareMajorUpdate;
        }
        return probeVersion.Major == MaxFirmwareVersionSupported.Major
                 ? FipCompatibilityStatus.FirmwareMinorUpdate
                 : FipCompatibilityStatus.FirmwareMajorUpdate;
      }

      return probeVersion.Major == MaxFirmwareVersionSupported.Major
               ? FipCompatibilityStatus.SoftwareMinorUpdate
               : FipCompatibilityStatus.SoftwareMajorUpdate;
    }
  }
}
