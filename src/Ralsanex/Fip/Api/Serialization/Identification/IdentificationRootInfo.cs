/*
 * Root record of the identification settings file: separator, identification fields, active
 * increments and a version number. It is built either from a BaseIdentification for saving, or by
 * the protected constructor from serialized data. In the second case the typed lists are made on
 * first access from the stored info lists. GetObjectData wraps the typed lists into
 * IdentificationInfo and IdentificationIncrementInfo objects and stamps
 * CurrentSerializationVersion.
 */
namespace Ralsanex.Fip.Api.Serialization.Identification
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Ralsanex.Fip.Models.Identifications;
  using Ralsanex.Fip.Serialization;
  using Ralsanex.Kernos;

  [Serializable]
  public class IdentificationRootInfo : ISerializableInfo
  {
    #region Constructors

    public IdentificationRootInfo(BaseIdentification identification)
    {
      this.Separator = identification.Separator;
      // Editable fields are kept as they are. Read-only ones are replaced below by fresh fields
      // that carry only id, file-name flag and order, so their values are not saved.
      _identificationList = new List<IIdentificationField>(identification.GetAllFields().Where(x => !x.IsReadOnly).ToArray());
      foreach(var field in new List<IIdentificationField>(identification.GetAllFields().Where(x => x.IsReadOnly).ToArray()))
      {
        // Same id mapping as the read constructor of IdentificationInfo: 105 and 106 are
        // date-time, 111 is geolocation, and anything else is plain.
        switch(field.Id)
        {
          case 105:
          case 106:
            _identificationList.Add(new DateTimeIdentificationField(field.Id) { IncludeInFilename = field.IncludeInFilename, Order = field.Order });
            break;
          case 111:
            _identificationList.Add(new GeolocationIdentificationField(field.Id) { IncludeInFilename = field.IncludeInFilename, Order = field.Order });
            break;
          default:
            _identificationList.Add(new IdentificationField(field.Id) { IncludeInFilename = field.IncludeInFilename, Order = field.Order });
            break;
        }
      }

      // Only active increments are stored, so inactive ones are lost across a save and load.
      _incrementList = new List<IIncrementField>(identification.GetActiveIncrements().ToArray());
    }

    protected IdentificationRootInfo(ISerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      // A missing version key yields 0. A missing separator or list throws and is swallowed, which
      // leaves the later members null.
      try
      {
        this.SerializationVersion   = info.TryGet<int>(SerializationVersionName, 0);
        this.Separator              = info.GetString(AutonamingSeparatorName);

        _identificationListInfo     = info.Get<List<IdentificationInfo>>(IdentificationListName);
        _incrementListInfo          = info.Get<List<IdentificationIncrementInfo>>(IncrementListName);
      }
      catch(System.Runtime.Serialization.SerializationException)
      {
      }
    }

    #endregion

    #region Methods

    public void GetObjectData(ISerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      // Going through the properties forces the lazy lists, so an object that was read from data
      // can be written again unchanged.
      _identificationListInfo = IdentificationList.Select(identificationField => new IdentificationInfo(identificationField)).ToList();
      _incrementListInfo = IncrementList.Select(incrementField => new IdentificationIncrementInfo(incrementField)).ToList();

      info.AddValue(SerializationVersionName, CurrentSerializationVersion);
      info.AddValue(AutonamingSeparatorName, this.Separator);
      info.AddValue(IdentificationListName, _identificationListInfo);
      info.AddValue(IncrementListName, _incrementListInfo);
    }
    #endregion 

    #region Properties

    public int SerializationVersion { get; private set; }

    public string Separator { get; private set; }

    public List<IIdentificationField> IdentificationList
    {
      // Built once from the deserialized infos and then cached. IdentificationInfo already
      // implements IIdentificationField, so Cast only changes the element type. Cast throws if
      // neither backing list was set.
      get { return _identificationList ?? (_identificationList = _identificationListInfo.Cast<IIdentificationField>().ToList()); }
    }

    public List<IIncrementField> IncrementList
    {
      get { return _incrementList ?? (_incrementList = _incrementListInfo.Cast<IIncrementField>().ToList()); }
    }
    #endregion

    #region Private

    private List<IIdentificationField> _identificationList;
    private List<IdentificationInfo> _identificationListInfo;
    private List<IIncrementField> _incrementList;
    private List<IdentificationIncrementInfo> _incrementListInfo;

    /// <summary>
    /// Written on every save. IdentificationRepository.Load rejects files with a higher number.
    /// </summary>
    public const int CurrentSerializationVersion = 2;
    private const string SerializationVersionName = "Version";
    private const string AutonamingSeparatorName  = "Separator";
    private const string IdentificationListName   = "Identification";
    private const string IncrementListName        = "Increment";
    #endregion
  }
}
