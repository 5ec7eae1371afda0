/*
 * Carries one increment field's settings (id, current value, order, start, stop, step, format and
 * active flag) as a serializable snapshot. The public constructor copies every member from any
 * IIncrementField. GetObjectData writes them under short keys, and the protected constructor reads
 * them back under the same keys, so the key constants below must match in both directions.
 */
namespace Ralsanex.Fip.Api.Serialization.Identification
{
  using System;
  using Ralsanex.Fip.Models.Identifications;
  using Ralsanex.Kernos;
  using Ralsanex.Fip.Resources.Properties;

  [Serializable]
  public class IdentificationIncrementInfo : ISerializableInfo, IIncrementField
  {
    #region Constructors

    /// <summary>
    /// All members are ints or a bool, so they are copied by value; later changes to the source
    /// field do not reach this snapshot.
    /// </summary>
    public IdentificationIncrementInfo(IIncrementField field)
    {
      this.Id     = field.Id;
      this.Value  = field.Value;
      this.Order  = field.Order;
      this.Start  = field.Start;
      this.Stop   = field.Stop;
      this.Step   = field.Step;
      this.Format = field.Format;
      this.Active = field.Active;
    }

    protected IdentificationIncrementInfo(ISerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      // Reads stop at the first missing key and the exception is swallowed. Members read before
      // the failure keep their values, and the rest stay at 0 or false, but the object is still
      // built.
      try
      {
        this.Id     = info.GetInt32(IdName);
        this.Value  = info.GetInt32(ValueName);
        this.Order  = info.GetInt32(OrderName);
        this.Start  = info.GetInt32(StartName);
        this.Stop   = info.GetInt32(StopName);
        this.Step   = info.GetInt32(StepName);
        this.Format = info.GetInt32(FormatName);
        this.Active = info.GetBoolean(ActiveName);
      }
      catch(System.Runtime.Serialization.SerializationException)
      {
      }
    }


    #endregion

    #region Methods

    public void GetObjectData(ISerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      info.AddValue(IdName, this.Id);
      info.AddValue(ValueName, this.Value);
      info.AddValue(OrderName, this.Order);
      info.AddValue(StartName, this.Start);
      info.AddValue(StopName, this.Stop);
      info.AddValue(StepName, this.Step);
      info.AddValue(FormatName, this.Format);
      info.AddValue(ActiveName, this.Active);
    }

    #endregion

    #region Properties

    public int Id { get; set; }

    public int Value { get; set; }

    public int Order { get; set; }

    public int Start { get; set; }

    public int Stop { get; set; }

    public int Step { get; set; }

    public int Format { get; set; }

    public bool Active { get; set; }

    #endregion

    /// <summary>
    /// These keys are used both for writing and for reading. Renaming one means data saved earlier
    /// no longer yields that member on load.
    /// </summary>
    private const string IdName         = "id";
    private const string ValueName      = "val";
    private const string OrderName      = "ord";
    private const string StartName      = "start";
    private const string StopName       = "stop";
    private const string StepName       = "step";
    private const string FormatName     = "format";
    private const string ActiveName     = "act";
  }
}
