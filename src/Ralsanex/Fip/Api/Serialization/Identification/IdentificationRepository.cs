/*
 * Holds the current identification settings. Load reads them through IdentificationStorage. When
 * nothing usable is read, Load falls back to a default set and saves it at once. Save writes the
 * current Identification back as an IdentificationRootInfo, so Load must have run first.
 */
namespace Ralsanex.Fip.Api.Serialization.Identification
{
  using Ralsanex.Fip.Models.Identifications;
  using Ralsanex.Fip.Models.Fip;
  using Ralsanex.Mvvm;
  using Ralsanex.Fip.Utility;
  using System;
  using Ralsanex.Fip.Resources.Properties;

  public class IdentificationRepository : IIdentificationRepository
  {
    #region Constructor

    public IdentificationRepository(IdentificationStorage storage)
    {
      _storage = storage;
    }

    #endregion

    #region IIdentificationRepository

    public FipIdentification Identification { get; private set; }

    public void Load()
    {
      var rootInfo = _storage.Load();

      bool configurationLoaded = false;
      // Files stamped above version 2 are not used and lead to the default set. A file with no
      // version key reads as 0 and is accepted.
      if(rootInfo != null && rootInfo.SerializationVersion <= 2)
      {
        try
        {
          foreach(var field in rootInfo.IdentificationList)
            if(NoneNames.ContainsNonEmpty(field.CustomIdentifier))
              field.CustomIdentifier = global::Ralsanex.Fip.Resources.Properties.Fip.Resources.AutoNamingNone;
          this.Identification = new FipIdentification(rootInfo.Separator, rootInfo.IdentificationList, rootInfo.IncrementList);
          configurationLoaded = true;
        }
        catch(Exception ex)
        {
          // Any exception while building is logged and handled like a missing file, so the default
          // set replaces it.
          Log.LogException(this, ex);
        }
      }

      if(!configurationLoaded)
      {
        this.Identification = FipIdentification.CreateDefaultIdentification();
        // In the default set, the field with id 7 is the one included in the file name.
        this.Identification.FindField(7).IncludeInFilename = true;

        this.Save();
      }
    }

    public void Save()
    {
      var info = new IdentificationRootInfo(this.Identification);
      _storage.Save(info);
    }

    #endregion

    #region Private

    private readonly IdentificationStorage _storage;

    #endregion
  }
}
