/*
 * Identification field that keeps an integer EnumValue and its display text in step through a
 * fixed int-to-string mapping. Each setter updates the other side: setting the number looks up its
 * text, and setting the text looks up its number.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ralsanex.Fip.Models.Identifications
{
    public class EnumIdentificationField : IdentificationField
    {
        private int _enumValue;
        private readonly Dictionary<int, string> _mapping;

        public EnumIdentificationField(int id, Dictionary<int, string> mapping)
            : base(id)
        {
            _mapping = mapping;
        }

        public EnumIdentificationField(IdentificationEnum id, Dictionary<int, string> mapping)
            : this((int) id, mapping)
        {
        }

        public EnumIdentificationField(IIdentificationField field, Dictionary<int, string> mapping)
            : base(field)
        {
            _mapping = mapping;
        }

        public int EnumValue
        {
            get => _enumValue;
            set
            {
                _enumValue = value;
                // If the mapping lacks the key, Value keeps its old text while EnumValue holds the
                // new number.
                SetMappingValue();
            }
        }

        public override string Value
        {
            get => base.Value;
            set
            {
                base.Value = value;
                SetMappingEnumValue();
            }
        }

        public List<string> GetPossibleValues()
        {
            return _mapping.Values.ToList();
        }

        private void SetMappingValue()
        {
            if (_mapping.ContainsKey(_enumValue))
            {
                Value = _mapping[_enumValue];
            }
        }

        private void SetMappingEnumValue()
        {
            // Text that is absent from the mapping leaves EnumValue unchanged; the null check lets
            // Value be set while no mapping is held.
            if (_mapping != null && _mapping.ContainsValue(Value))
            {
                // When several keys share the same text, the first key found wins, so setting
                // EnumValue to 2 under the mapping {1:"A", 2:"A"} can turn it back into 1.
                _enumValue = _mapping.First(kp => kp.Value == Value).Key;
            }
        }
    }
}
