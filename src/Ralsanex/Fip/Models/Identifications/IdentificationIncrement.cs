/*
 * Numbering state for one IdentificationField: Value, Start, Stop, Step and Format (the digit
 * count used for zero padding), plus Active and Order. FormatFieldValue appends Value to a text,
 * Commit copies settings from another increment, and Name shows the field's CustomIdentifier when
 * set, else its Name. Nothing in this class advances Value.
 */
using Ralsanex.Fip.Resources.Properties.Optical;

namespace Ralsanex.Fip.Models.Identifications
{
    public class IdentificationIncrement : IIncrementField
    {
        public const int DefaultStep = 1;
        public const int DefaultFormatCount = 1;
        public const int DefaultStart = 1;
        public const int DefaultStop = 99;

        private readonly IdentificationField _identificationField;

        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(_identificationField.CustomIdentifier))
                    return _identificationField.CustomIdentifier;
                else
                    return _identificationField.Name;
            }
        }
        public int Id { get; private set; }
        public int Value { get; set; }
        public int Order { get; set; }
        public int Start { get; set; }
        public int Stop { get; set; }
        public int Step { get; set; }
        public int Format { get; set; }
        public bool Active { get; set; }

        /// <summary>
        /// Fresh counter: Value 1, range 1 to 99, step 1, one digit.
        /// </summary>
        public IdentificationIncrement(IdentificationField identificationField, bool active, int order)
        {
            _identificationField = identificationField;
            Id = identificationField.Id;
            Value = 1;
            Order = order;
            Start = DefaultStart;
            Stop = DefaultStop;
            Step = DefaultStep;
            Format = DefaultFormatCount;
            Active = active;
        }

        /// <summary>
        /// Copies every number from incrementField but always sets Active to true.
        /// </summary>
        public IdentificationIncrement(IdentificationField identificationField, IIncrementField incrementField)
        {
            _identificationField = identificationField;
            Id = identificationField.Id;
            Value = incrementField.Value;
            Order = incrementField.Order;
            Start = incrementField.Start;
            Stop = incrementField.Stop;
            Step = incrementField.Step;
            Format = incrementField.Format;
            Active = true;
        }

        /// <summary>
        /// Example: Format 3, Value 7 and field "Fiber" use "{0}{1:000}" and return "Fiber007"; a
        /// Value wider than Format is printed in full, so Format 1 with Value 12 gives "Fiber12".
        /// </summary>
        public string FormatFieldValue(string field)
        {
            return string.Format(GetFieldFormat(Format), field, Value);
        }

        /// <summary>
        /// GetFormat(2) gives "{0:00}", which formats 5 as "05"; a negative count throws from the
        /// string constructor.
        /// </summary>
        public static string GetFormat(int formatCount)
        {
            return "{0:" + new string('0', formatCount) + "}";
        }

        public static string GetFieldFormat(int formatCount)
        {
            return "{0}{1:" + new string('0', formatCount) + "}";
        }

        /// <summary>
        /// The change flag is computed before copying, because after the assignments every compared
        /// property would be equal; it is true if any of the seven differed.
        /// </summary>
        public bool Commit(IIncrementField commitField)
        {
            bool result = Active != commitField.Active
                          || Order != commitField.Order
                          || Format != commitField.Format
                          || Step != commitField.Step
                          || Start != commitField.Start
                          || Stop != commitField.Stop
                          || Value != commitField.Value;

            Value = commitField.Value;
            Order = commitField.Order;
            Start = commitField.Start;
            Stop = commitField.Stop;
            Step = commitField.Step;
            Format = commitField.Format;
            Active = commitField.Active;

            return result;
        }

        public bool IsNone()
        {
            return _identificationField.IsNone();
        }
    }
}
