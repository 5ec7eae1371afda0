/*
 * Binds ConfigurationStorage for IdentificationRootInfo to the identification settings file path
 * taken from IFilesInfo at construction, so Save and Load need no path argument.
 */
namespace Ralsanex.Fip.Api.Serialization.Identification
{
  using Ralsanex.Fip.Models.Services;
  using Ralsanex.Fip.Serialization;

  public class IdentificationStorage : ConfigurationStorage<IdentificationRootInfo>
  {
    #region Constructor

    public IdentificationStorage(IFilesInfo directoriesMapping)
    {
      _storagePath = directoriesMapping.IdentificationSettingsFilePath;
    }

    #endregion

    public void Save(IdentificationRootInfo info)
    {
      SaveConfiguration(info, _storagePath);
    }

    public IdentificationRootInfo Load()
    {
      return LoadConfiguration(_storagePath);
    }

    private readonly string _storagePath;
  }
}
