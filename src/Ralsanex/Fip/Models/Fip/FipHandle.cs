/*
 * Ties a probe descriptor to the per-connection state the application works with: live sample
 * readings, FipControls settings, measurement info, connector info, compatibility and capability.
 * Connection status is stored on the sample, so with no sample, as in Invalid, it reads None and
 * writes are dropped. IsValid therefore needs both a descriptor other than FipDescriptor.Invalid
 * and a sample reporting Connected.
 */
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
  public class FipHandle : NotifierObject
  {
    public static string PropertyLiveVideoRunning = "LiveVideoRunning";

    public static FipHandle Invalid { get; private set; }

    static FipHandle()
    {
      // Built with a null sample through the internal constructor, so its connection status always
      // reads None.
      Invalid = new FipHandle(FipDescriptor.Invalid, null);
    }

    private bool _liveVideoRunning;

    public FipDescriptor Descriptor { get; private set; }
    public FipCompatibility Compatibility { get; private set; }
    public FipCapabilityBase Capability { get; protected set; }

    public FipSample Sample { get; private set; }
    public FipControls Controls { get; private set; }
    public FipMeasureInfo MeasureInfo { get; private set; }
    /// <summary>
    /// Delegates to the controls, so it always matches the connector last set there.
    /// </summary>
    public ConnectorType Connector { get { return Controls.Connector; } }
    public bool Disconnecting { get; set; }
    public bool SamplingRunning { get; set; }
    public ConnectorInfo ConnectorInfo { get; private set; }

    public ITestConfig TestConfig { get { return MeasureInfo.Connector.TestConfig; } }

    public FipHandle(FipDescriptor descriptor) : this(descriptor, new FipSample())
    {
    }

    internal FipHandle(FipDescriptor descriptor, FipSample sample)
    {
      Descriptor = descriptor;
      MeasureInfo = new FipMeasureInfo();
      Sample = sample;
      Controls = new FipControls();
      Compatibility = new FipCompatibility();
      ConnectorInfo = new ConnectorInfo();
      // Starts with the shared all-false capabilities until a subclass assigns real ones.
      Capability = FipCapabilityBase.Empty;
    }

    public bool IsValid
    {
      get
      {
        // Compares by reference with the shared placeholder descriptor.
        return Descriptor != FipDescriptor.Invalid &&
               ConnectionStatus == FipConnectionStatus.Connected;
      }
    }

    public bool LiveVideoRunning
    {
      get { return _liveVideoRunning; }
      set { ChangeProperty(PropertyLiveVideoRunning, value, ref _liveVideoRunning); }
    }

    public FipConnectionStatus ConnectionStatus
    {
      get { return Sample == null ? FipConnectionStatus.None : Sample.ConnectionStatus; }
      set
      {
        if (Sample != null)
        {
          Sample.ConnectionStatus = value;
        }
      }
    }
  }
}
