/*
 * Derives a probe's feature flags from its probe type, firmware version and options.
 * UpdateCapabilities replaces the handle's Capability with a new FipCapability, whose constructor
 * picks one Build_ method per probe type. Each Build_ method first calls a smaller one and then
 * sets extra flags. A null firmware version or an unlisted type leaves every flag at its default.
 */
using System;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;


namespace Ralsanex.Fip.Api.Fip
{
  internal class FipHandleInternal : FipHandle
  {
    public FipHandleInternal(FipDescriptor fipDescriptor) : base(fipDescriptor)
    {
    }

    internal void UpdateCapabilities(FipOptions fipOptions)
    {
      this.Capability = new FipCapability(this.Descriptor.Type, this.Descriptor.FirmwareVersion, fipOptions);
    }
  }

  internal class FipCapability : FipCapabilityBase
  {
    internal FipCapability(ProbeType probeType, Version firmwareVersion, FipOptions fipOptions)
    {
      if (firmwareVersion == null)
        return;

      switch (probeType)
      {
        case ProbeType.FIP_24_12:
        case ProbeType.FIP_24_32:
          Build_410();
          break;
        case ProbeType.FIP_45B:
          Build_415(firmwareVersion, fipOptions);
          break;
        case ProbeType.FIP_25_36:
          Build_420();
          break;
        case ProbeType.FIP_35_48:
          Build_430();
          break;
        case ProbeType.FIP_45:
          Build_425();
          break;
        case ProbeType.FIP_24_12_WiFi:
          Build_435(firmwareVersion);
          break;
      }
    }

    private void Build_410()
    {
      this.SupportBrightness = true;
    }

    private void Build_420()
    {
      Build_410();
      this.SupportAutoCenter = true;
      this.SupportAnalysis = true;
      this.SupportAutoAnalysis = true;
    }

    private void Build_425()
    {
      Build_420();
      Build_wifi();
    }

    private void Build_wifi()
    {
      this.HasBattery = true;
    }

    private void Build_430()
    {
      Build_420();
      this.SupportAutoFocus = true;
      this.SupportAutoCapture = true;
    }

    private void Build_435(Version fwVersion)
    {
      Build_430();
      Build_wifi();
      // Autonomous mode needs firmware at or above
      // WiFiFirmwareValidatorBase.MinimumFirmwareVersionForAutonomous; CompareTo returns 0 for an
      // equal version, which counts.
      this.SupportAutonomous = (fwVersion.CompareTo(WiFiFirmwareValidatorBase.MinimumFirmwareVersionForAutonomous) >= 0);
    }

    private void Build_415(Version fwVersion, FipOptions options)
    {
      // Starts from the full 435 set and then narrows analysis: for a FIP_45B without
      // FipOptions.CentrinoAnalysis, SupportAnalysis, SupportAutoAnalysis and SupportAutonomous
      // all end false, while focus, capture, brightness and battery stay true.
      Build_435(fwVersion);

      this.SupportAnalysis = (options & FipOptions.CentrinoAnalysis) != 0;
      this.SupportAutoAnalysis = this.SupportAnalysis;
      this.SupportAutonomous &= this.SupportAnalysis;
    }
  }
}
