/*
 * Edits the counter of an identification increment through five property view models: start, stop,
 * step, format and the current value. Each property's validator parses the typed text, clamps or
 * rejects it and reports problems through the user message handler. It then stores the number in
 * the property's IntValue and returns the text to display. The validators depend on each other:
 * start and stop must stay at least one step apart, the current value is kept between them, and a
 * format change rewrites the start, stop and value texts. Only Active and Order write back to the
 * IdentificationIncrement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.Resources.Properties.Optical;
using Ralsanex.Mvvm;
using OpticalStrings = Ralsanex.Fip.Resources.Properties.Optical.Resources;

namespace Ralsanex.Fip.ViewModels.ViewModels.Identifications
{
    public class IncrementViewModel : NotifierObject, IIncrementField
    {
        #region Static constants

        /// <summary>
        /// Bounds for start and stop. Step has its own bounds and is also limited by the distance
        /// between start and stop.
        /// </summary>
        private const int MinStartStopIncrement = 0;
        private const int MaxStartStopIncrement = 9999;
        private const int MinStepIncrement = 1;
        private const int MaxStepIncrement = 9999;
        /// <summary>
        /// Largest width code; FormatValidation clamps to 1..4, and the picker is limited to this
        /// value.
        /// </summary>
        private const int MaxFormatValue = 4;

        #endregion Static constants

        #region Private attributes

        private readonly IncrementPropertyViewModel _start;
        private readonly IncrementPropertyViewModel _stop;
        private readonly IncrementPropertyViewModel _step;
        private readonly IncrementPropertyViewModel _format;
        private readonly IncrementPropertyViewModel _value;

        private readonly IdentificationIncrement _increment;
        private readonly IUserMessageHandler _userMessageViewModel;

        #endregion Private attributes

        #region Public properties

        public List<IncrementPropertyViewModel> Properties { get; private set; }

        public string Name
        {
            get { return _increment.Name; }
        }

        public bool CanClose
        {
            get { return true; }
        }

        public bool IsActive
        {
            get { return Active; }
        }

        public int Id
        {
            get { return _increment.Id; }
        }

        /// <summary>
        /// Returns the last validated counter kept on the value property, not the model's value.
        /// </summary>
        public int Value
        {
            get { return _value.IntValue; }
        }

        public int Order
        {
            get { return _increment.Order; }
            set { _increment.Order = value; }
        }

        /// <summary>
        /// These setters write IntValue only: no validation runs and the displayed text is not
        /// refreshed.
        /// </summary>
        public int Start
        {
            get { return _start.IntValue; }
            set { _start.IntValue = value; }
        }

        public int Stop
        {
            get { return _stop.IntValue; }
            set { _stop.IntValue = value; }
        }

        public int Step
        {
            get { return _step.IntValue; }
            set { _step.IntValue = value; }
        }
        
        public int Format
        {
            get { return _format.IntValue; }
            set { _format.IntValue = value; }
        }

        #endregion Public properties

        #region Constructors

        /// <summary>
        /// Validators are handed over before all five fields exist. This works only because
        /// IncrementPropertyViewModel stores its initial text before taking the validator, so no
        /// validator runs during construction. Properties fixes the display order: start, stop,
        /// step, format, value.
        /// </summary>
        public IncrementViewModel(IdentificationIncrement increment, IUserMessageHandler userMessageViewModel)
        {
            _increment = increment;
            _userMessageViewModel = userMessageViewModel;
            _start = CreateStart(increment, StartValidation);
            _stop = CreateStop(increment, StopValidation);
            _step = CreateStep(increment, StepValidation);
            _format = CreateFormat(increment.Format, FormatValidation);
            _value = CreateValue(increment, ValueValidation);
            Properties = new List<IncrementPropertyViewModel>() { _start, _stop, _step, _format, _value };
        }

        #endregion Constructors

        #region Public interface

        public bool Active
        {
            get { return _increment.Active; }
            set { _increment.Active = value; }
        }

        #endregion Public interface

        #region Private members

        /// <summary>
        /// Validates start against stop, then reassigns the current value's own text so
        /// ValueValidation runs again and pulls the counter into the new range. For example, with
        /// start 0, stop 50, step 1 and value 40, a new start of 45 moves the value to 45 with an
        /// out-of-range message.
        /// </summary>
        private string StartValidation(string newValue, IncrementPropertyViewModel currentViewModel)
        {
            _start.IntValue = StartStopValidation(newValue, _stop, _start);

            _value.Value = _value.Value;
            return FormatValue(_start.IntValue);
        }

        /// <summary>
        /// Mirror of StartValidation, with the roles of start and stop swapped.
        /// </summary>
        private string StopValidation(string newValue, IncrementPropertyViewModel currentViewModel)
        {
            _stop.IntValue = StartStopValidation(newValue, _start, _stop);

            _value.Value = _value.Value;
            return FormatValue(_stop.IntValue);
        }

        /// <summary>
        /// Checks run in order and the first hit wins. Unparsable text keeps the old number, and
        /// values below 0 or above 9999 are clamped without the step test. Only an in-range value
        /// is tested against the other end; if it lies closer than one step, the old number is
        /// kept. For example, stop 10, step 5 and a typed start of 7 give a distance of 3, so start
        /// stays and the invalid-range message names the step.
        /// </summary>
        private int StartStopValidation(string newValue, IncrementPropertyViewModel otherViewModel, IncrementPropertyViewModel currentViewModel)
        {
            int startStopValue;
            if (!TryParse(newValue, out startStopValue))
            {
                startStopValue = currentViewModel.IntValue;

                SetOutOfRangeMessage(currentViewModel);
            }
            else if (startStopValue < MinStartStopIncrement)
            {
                startStopValue = MinStartStopIncrement;

                SetOutOfRangeMessage(currentViewModel);
            }
            else if (startStopValue > MaxStartStopIncrement)
            {
                startStopValue = MaxStartStopIncrement;

                SetOutOfRangeMessage(currentViewModel);
            }
            else if (Math.Abs(startStopValue - otherViewModel.IntValue) < _step.IntValue)
            {
                startStopValue = currentViewModel.IntValue;

                SetInvalidStartStopRangeMessage();
            }

            return startStopValue;
        }

        private void SetOutOfRangeMessage(IncrementPropertyViewModel increment)
        {
            SetOutOfRangeMessage(increment, MinStartStopIncrement, MaxStartStopIncrement);
        }

        private void SetOutOfRangeMessage(IncrementPropertyViewModel increment, int min, int max)
        {
            // Format arguments are a newline, the field's error name, then min and max in
            // invariant culture.
            var message = string.Format(OpticalStrings.MessageValueOutOfRange, "\n", increment.ErrorFieldName, min.ToString(CultureInfo.InvariantCulture), max.ToString(CultureInfo.InvariantCulture));
            var userMessage = UserMessageDetail.CreateMessage(UserMessageType.IdentificationIncrementOutOfRange);
            userMessage.Message = message;
            _userMessageViewModel.SetMessage(userMessage);
        }

        private void SetInvalidStartStopRangeMessage()
        {
            var message = string.Format(OpticalStrings.InvalidStartStopRangeValue, _step.IntValue);
            var userMessage = UserMessageDetail.CreateMessage(UserMessageType.IdentificationError);
            userMessage.Message = message;
            _userMessageViewModel.SetMessage(userMessage);
        }

        /// <summary>
        /// The step may not exceed the distance between start and stop, and that check runs before
        /// the 1 and 9999 bounds. For example, start 0, stop 8 and a typed 12 become 8, and the
        /// message reports the range 1 to 8. Every message uses that distance as its upper bound.
        /// Returns plain digits, without the format width.
        /// </summary>
        private string StepValidation(string newValue, IncrementPropertyViewModel increment)
        {
            var maxValue = (Math.Abs(_start.IntValue - _stop.IntValue));
            int stepValue;
            bool outOfRange = false;
            if (!TryParse(newValue, out stepValue))
            {
                stepValue = _step.IntValue;
                outOfRange = true;
            }
            else if (maxValue < stepValue)
            {
                stepValue = maxValue;
                outOfRange = true;
            }
            else if (stepValue < MinStepIncrement)
            {
                stepValue = MinStepIncrement;
                outOfRange = true;
            }
            else if (stepValue > MaxStepIncrement)
            {
                stepValue = MaxStepIncrement;
                outOfRange = true;
            }

            if (outOfRange)
            {
                SetOutOfRangeMessage(increment, MinStepIncrement, maxValue);
            }
            _step.IntValue = stepValue;

            return stepValue.ToString();
        }

        /// <summary>
        /// Clamps the width code to 1..4, keeps the old code for unparsable text and reports
        /// nothing. Only a real change stores the new code and reassigns the start, stop and value
        /// texts. The code must be stored first because FormatValue reads it. Each reassignment
        /// then runs through that property's own validator, which parses the reformatted text
        /// again.
        /// </summary>
        private string FormatValidation(string newValue, IncrementPropertyViewModel increment)
        {
            int formatValue;
            if (!TryParse(newValue, out formatValue))
            {
                formatValue = _format.IntValue;
            }
            else if (formatValue < 1)
            {
                formatValue = 1;
            }
            else if (formatValue > MaxFormatValue)
            {
                formatValue = MaxFormatValue;
            }

            if (_format.IntValue != formatValue)
            {
                _format.IntValue = formatValue;

                _start.Value = FormatValue(_start.IntValue);
                _stop.Value = FormatValue(_stop.IntValue);

                _value.Value = FormatValue(_value.IntValue);
            }

            return formatValue.ToString();
        }

        /// <summary>
        /// Bounds come from start and stop in either order, so a descending increment still has a
        /// valid range. For example, start 20 and stop 5 give 5..20, and a typed 30 becomes 20 with
        /// a message for 5 to 20. Unparsable text keeps the old number but still raises the
        /// message.
        /// </summary>
        private string ValueValidation(string newValue, IncrementPropertyViewModel increment)
        {
            int valueValue;

            var minValue = _start.IntValue;
            var maxValue = _stop.IntValue;

            var outOfRange = false;
            if (minValue > maxValue)
            {
                // reverse
                minValue = _stop.IntValue;
                maxValue = _start.IntValue;
            }

            if (!TryParse(newValue, out valueValue))
            {
                valueValue = _value.IntValue;
                outOfRange = true;
            }
            else if (valueValue < minValue)
            {
                valueValue = minValue;
                outOfRange = true;
            }
            else if (valueValue > maxValue)
            {
                valueValue = maxValue;
                outOfRange = true;
            }

            if (outOfRange)
            {
                SetOutOfRangeMessage(increment, minValue, maxValue);
            }
            _value.IntValue = valueValue;

            return FormatValue(valueValue);
        }

        private string FormatValue(int value)
        {
            return FormatValue(value, _format.IntValue);
        }

        /// <summary>
        /// IdentificationIncrement.GetFormat turns the width code into a pattern, and string.Format
        /// applies it to the number.
        /// </summary>
        private static string FormatValue(int value, int format)
        {
            return string.Format(IdentificationIncrement.GetFormat(format), value);
        }

        /// <summary>
        /// Formats with the model's own format code, because _format is created later in the
        /// constructor.
        /// </summary>
        private static IncrementPropertyViewModel CreateStart(IdentificationIncrement increment, Func<string, IncrementPropertyViewModel, string> startValidation)
        {
            var stringValue = FormatValue(increment.Start, increment.Format);
            var errorField = GetErrorField(OpticalResources.Get("FieldAutonamingIncrementStart"), increment.Name);
            return new IncrementPropertyViewModel(OpticalResources.Get("IncrementStart"), increment.Start, stringValue, startValidation, errorField);
        }

        private static IncrementPropertyViewModel CreateStop(IdentificationIncrement increment, Func<string, IncrementPropertyViewModel, string> stopValidation)
        {
            var stringValue = FormatValue(increment.Stop, increment.Format);
            var errorField = GetErrorField(OpticalResources.Get("FieldAutonamingIncrementStop"), increment.Name);
            return new IncrementPropertyViewModel(OpticalResources.Get("IncrementStop"), increment.Stop, stringValue, stopValidation, errorField);
        }

        private static IncrementPropertyViewModel CreateStep(IdentificationIncrement increment, Func<string, IncrementPropertyViewModel, string> stepValidation)
        {
            var errorField = GetErrorField(OpticalResources.Get("FieldAutonamingIncrementStep"), increment.Name);
            // Step text is plain digits, the same form StepValidation returns.
            return new IncrementPropertyViewModel(OpticalResources.Get("IncrementStep"), increment.Step, increment.Step.ToString(), stepValidation, errorField);
        }

        private static IncrementPropertyViewModel CreateValue(IdentificationIncrement increment, Func<string, IncrementPropertyViewModel, string> valueValidation)
        {
            var stringValue = FormatValue(increment.Value, increment.Format);
            var errorField = GetErrorField(OpticalResources.Get("FieldAutonamingIncrement"), increment.Name);
            return new IncrementPropertyViewModel(OpticalResources.Get("ValueColunm"), increment.Value, stringValue, valueValidation, errorField);
        }

        /// <summary>
        /// Shown as a picker limited to MaxFormatValue. It has no error field name because
        /// FormatValidation raises no messages.
        /// </summary>
        private static IncrementPropertyViewModel CreateFormat(int format, Func<string, IncrementPropertyViewModel, string> formatValidation)
        {
            return new IncrementPropertyViewModel(FipResources.Get("Format"), format, format.ToString(), formatValidation, string.Empty) { PickerDisplay = true, MaxValue = MaxFormatValue };
        }

        /// <summary>
        /// The resource text is a format pattern that receives the increment name.
        /// </summary>
        private static string GetErrorField(string errorField, string incrementName)
        {
            return string.Format(errorField, incrementName);
        }

        /// <summary>
        /// int.Parse uses the current culture. Any failure, including null or overflow, returns
        /// false with int.MinValue, and every caller discards that number and keeps the property's
        /// previous value.
        /// </summary>
        private static bool TryParse(string value, out int parsedValue)
        {
            try
            {
                parsedValue = int.Parse(value);
                return true;
            }
            catch (Exception)
            {
                parsedValue = int.MinValue;
                return false;
            }
        }

        #endregion Private members
    }
}
