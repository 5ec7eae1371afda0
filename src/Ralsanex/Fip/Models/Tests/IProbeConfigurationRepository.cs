namespace Ralsanex.Fip.Models.Tests
{
  /// <summary>
  /// Keeps the test parameters of each probe, by serial number.
  /// </summary>
  public interface IProbeConfigurationRepository
  {
    /// <summary>
    /// Returns nothing; what is read goes into the parameters object passed in.
    /// </summary>
    void LoadParameters(string serialNumber, TestParameters parameters);

    void SaveParameters(string serialNumber, TestParameters parameters);
  }
}
