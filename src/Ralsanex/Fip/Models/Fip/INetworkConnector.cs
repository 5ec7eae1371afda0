namespace Ralsanex.Fip.Models.Fip
{
  /// <summary>
  /// Joins and leaves the WiFi network of a probe.
  /// </summary>
  public interface INetworkConnector
  {
    bool Connect(FipDescriptor descriptor);

    /// <summary>
    /// The flag tells whether to go back to the network joined before the probe's.
    /// </summary>
    void Disconnect(FipDescriptor descriptor, bool reconnectToPreviousNetwork);

    void CancelConnection(FipDescriptor descriptor);

    bool IsConnected(FipDescriptor descriptor);

    void SynchronizeWithUiThread();
  }
}
