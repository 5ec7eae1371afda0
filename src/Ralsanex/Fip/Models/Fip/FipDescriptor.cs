/*
 * Identifies a probe by type, connection mode, name and serial number, and carries its firmware,
 * hardware and compatibility details. Subclasses override the virtual members to report connection
 * state, simulator use, analysis provider and brightness limits. The base versions report not
 * connected, not a simulator, no provider, brightness supported and a maximum of 100. Invalid is a
 * shared placeholder with empty name and serial number, and FipHandle.IsValid compares against it
 * by reference.
 */
using System;

namespace Ralsanex.Fip.Models.Fip
{
  public class FipDescriptor
  {
    public static readonly string PropertySerialNumber;
    public static readonly string PropertyName;

    public static FipDescriptor Invalid { get; private set; }

    static FipDescriptor()
    {
      PropertySerialNumber = "SerialNumber";
      PropertyName = "Name";
      // The literal 0 converts implicitly to ProbeType, giving the placeholder the enum's zero
      // value.
      Invalid = new FipDescriptor(0, FipMode.None, "", "");
    }

    //--- Properties ---------

    public ProbeType Type { get; private set; }
    public FipMode Mode { get; private set; }
    public string Name { get; private set; }
    public string SerialNumber { get; private set; }

    public bool Dirty { get; protected set; }
    public FipCompatibilityStatus CompatibilityStatus { get; protected set; }

    public Version FirmwareVersion { get; protected set; }
    public Version HardwareVersion { get; protected set; }

    public bool IsChinaLock { get; protected set; }
    public uint LinkQuality { get; set; }
    public bool ProgMode { get; protected set; }

    public virtual AnalysisProviderBase AnalysisProvider { get { return null; } }

    /// <summary>
    /// True whenever no provider is returned, so a base descriptor, whose provider is always null,
    /// reports analysis in the probe.
    /// </summary>
    public bool AnalysisInProbe { get { return AnalysisProvider == null; } }
    public bool UserDisconnection { get; set; }

    protected internal FipDescriptor(ProbeType type, FipMode mode, string name, string serialNumber)
    {
      Type = type;
      Mode = mode;
      Name = name;
      SerialNumber = serialNumber;
      // New descriptors count as compatible until a subclass sets another status.
      CompatibilityStatus = FipCompatibilityStatus.Compatible;
    }

    public string Id
    {
      // Joins name and serial number with a hyphen; for example, name "P1" and serial "123" give
      // "P1-123".
      get { return string.Format("{0}-{1}", Name, SerialNumber); }
    }

    public virtual bool IsConnected()
    {
      return false;
    }

    public virtual bool IsSimulator
    {
      get
      {
        return false;
      }
    }

    public override string ToString()
    {
      return SerialNumber;
    }

    public virtual bool IsBrightnessSupported()
    {
      return true;
    }

    public virtual int GetMaxBrightnessSupportedByFirmware()
    {
      return 100;
    }
  }
}
