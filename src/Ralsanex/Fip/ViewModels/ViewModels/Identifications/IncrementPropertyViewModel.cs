/*
 * Holds one editable property of an increment: a label, the display text and a separately stored
 * integer. Assigning Value passes the text through the validator, which may rewrite it and update
 * IntValue, so only that callback keeps the text and the number in step.
 */
using System;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.Identifications
{
    public class IncrementPropertyViewModel : NotifierObject
    {
        private readonly Func<string, IncrementPropertyViewModel, string> _validate;

        private string _label;
        private string _value;
        private bool _enabled;

        public static readonly string LabelProperty = "Label";
        public static readonly string ValueProperty = "Value";
        public static readonly string EnabledProperty = "Enabled";

        public bool PickerDisplay { get; set; }
        public int MaxValue { get; set; }

        /// <summary>
        /// The validator is assigned after Value, so the initial text is stored as given, without
        /// validation. Enabled is true exactly when a validator is supplied.
        /// </summary>
        public IncrementPropertyViewModel(string label, int intValue, string stringValue, Func<string, IncrementPropertyViewModel, string> validate, string errorFieldName)
        {
            Label = label;
            IntValue = intValue;
            Value = stringValue;
            _validate = validate;
            Enabled = (_validate != null);
            ErrorFieldName = errorFieldName;
        }

        public string Label
        {
            get { return _label; }
            private set { ChangeProperty(LabelProperty, value, ref _label); }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_validate != null)
                {
                    value = _validate(value, this);
                }
                ChangeProperty(ValueProperty, value, ref _value);
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            private set { ChangeProperty(EnabledProperty, value, ref _enabled); }
        }

        /// <summary>
        /// The Value setter itself never touches this; validators or callers write it.
        /// </summary>
        public int IntValue { get; set; }
        public string ErrorFieldName { get; private set; }
    }
}
