/*
 * Wraps an identification field so it can be serialized, and forwards the interface members to the
 * wrapped Field. GetObjectData stores id, value, order, custom identifier and the file-name flag.
 * The protected constructor rebuilds a concrete field class chosen by id. IdentificationRootInfo
 * writes lists of these and reads them back as its element type.
 */
namespace Ralsanex.Fip.Api.Serialization.Identification
{
  using System;
  using Ralsanex.Fip.Models.Identifications;
  using Ralsanex.Fip.Serialization;
  using Ralsanex.Kernos;
  using Ralsanex.Fip.Resources.Properties;

  [Serializable]
  public class IdentificationInfo : ISerializableInfo, IIdentificationField
  {
    #region Constructors

    public IdentificationInfo(IIdentificationField field)
    {
      this.Field = field;
    }

    protected IdentificationInfo(ISerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      // If the id or value cannot be read, the exception is swallowed and Field is left null, and
      // the forwarding members below dereference it.
      try
      {
        int id = info.GetInt32(IdName);
        string value = info.GetString(ValueName);
        // Id and value are required. The other three go through TryGet with the given fallbacks
        // (empty string, false, 0).
        var customIdentifier = info.TryGet<string>(CustomIdentifierName, string.Empty);
        var includeInFilename = info.TryGet<bool>(IncludeInFileNameName, false);
        int order = info.TryGet<int>(OrderName, 0);

        // Ids 105 and 106 become a DateTimeIdentificationField, 111 a
        // GeolocationIdentificationField, and any other id a plain IdentificationField.
        // IdentificationRootInfo uses the same mapping for read-only fields, so both must change
        // together. For example, id 111 with value "x" yields a GeolocationIdentificationField
        // whose Value is "x".
        if(id == 106 || 
          id == 105)
            this.Field = new DateTimeIdentificationField(id) { Value = value, CustomIdentifier = customIdentifier, IncludeInFilename = includeInFilename, Order = order };
        else if(id == 111)
          this.Field = new GeolocationIdentificationField(id) { Value = value, CustomIdentifier = customIdentifier, IncludeInFilename = includeInFilename, Order = order };
        else
          this.Field = new IdentificationField(id) { Value = value, CustomIdentifier = customIdentifier, IncludeInFilename = includeInFilename, Order = order };
      }
      catch(System.Runtime.Serialization.SerializationException)
      {
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Reading is by key, so the order of AddValue calls is free. OrderInAutonaming and
    /// IncrementActive are not written.
    /// </summary>
    public void GetObjectData(ISerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      info.AddValue(IdName, this.Field.Id);
      info.AddValue(ValueName, this.Field.Value);
      info.AddValue(OrderName, this.Field.Order);
      info.AddValue(CustomIdentifierName, this.Field.CustomIdentifier);
      info.AddValue(IncludeInFileNameName, this.Field.IncludeInFilename);
    }

    #endregion

    #region Properties
    /// <summary>
    /// Set only by the constructors. The setters below write straight through to this object, so
    /// they change the wrapped field itself.
    /// </summary>
    public IIdentificationField Field { get; private set; }

    #region IIdentificationField

    public int Id { get { return this.Field.Id; } }

    public string Value { get { return this.Field.Value; } }

    public int Order { get { return this.Field.Order; } }

    public int OrderInAutonaming { get { return this.Field.OrderInAutonaming; } }

    public string CustomIdentifier { get { return this.Field.CustomIdentifier; } set { this.Field.CustomIdentifier = value; } }

    public bool IncludeInFilename { get { return this.Field.IncludeInFilename; } set { this.Field.IncludeInFilename = value; } }

    public bool IncrementActive { get { return this.Field.IncrementActive; } set { this.Field.IncrementActive = value; } }

    #endregion

    #endregion

    private const string IdName                 = "id";
    private const string ValueName              = "val";
    private const string OrderName              = "ord";
    private const string CustomIdentifierName   = "custom";
    private const string IncludeInFileNameName  = "file";
  }
}
