/*
 * Wraps one identification field for editing and keeps the custom identifiers of all fields of an
 * identification distinct. Each field view model copies Value and CustomIdentifier into its
 * IdentificationField and calls the dirty callback only when one of them actually differs. A
 * shared CustomIdentifierSynchronizer collects every field whose name is a predefined identifier
 * and records the identifiers in use in upper case. It builds each field's picker list from the
 * predefined names that no other field holds. Picking an entry or typing a custom one goes through
 * SubmitCustomIdentifier, which cleans the text, asks the synchronizer to accept it and then has
 * every registered picker refreshed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.Identifications
{
    public class IdentificationFieldViewModel : BaseViewModel
    {
        #region Static constants

        /// <summary>
        /// The regex is one character class, so a match on any single listed character makes
        /// SubmitCustomIdentifier reject the text. The listed characters include question mark,
        /// colon, backslash, slash, asterisk, quote, angle brackets, pipe, tab, newline, carriage
        /// return and NUL.
        /// </summary>
        private const string InvalidChars = "[?:\\\\/*\"<>|\\t|\\n|\\r\\0]";
        /// <summary>
        /// Trimmed input longer than this is cut to its first 30 characters, and only then checked
        /// for forbidden characters.
        /// </summary>
        private const int CustomIdMaxChars = 30;

        #endregion Static constants

        #region Private attributes

        private readonly IdentificationIncrement _increment;
        private readonly IUserMessageHandler _userMessageViewModel;
        /// <summary>
        /// Invoked only when Value or CustomIdentifier differs from the model's copy, so assigning
        /// an equal value does not mark the identification dirty.
        /// </summary>
        private readonly Action _setIdentificationDirty;

        /// <summary>
        /// Shared with the other field view models of the same identification. It owns the set of
        /// used identifiers and refills this field's picker.
        /// </summary>
        private readonly CustomIdentifierSynchronizer _synchronizer;

        private string _value;
        private string _customIdentifier;
        private bool _isEditable;
        /// <summary>
        /// Index into IdentifiersList. It is -1 until the synchronizer's refresh selects the entry
        /// that matches CustomIdentifier.
        /// </summary>
        private int _selectedIdentifier;
        private List<string> _identifiersList;

        #endregion Private attributes

        #region Public properties values

        public static string CustomIdentifierProperty = "CustomIdentifier";
        public static string SelectedIdentifierProperty = "SelectedIdentifier";
        public static string IdentifiersListProperty = "IdentifiersList";
        public static string ValueProperty = "Value";
        public static string IsEditableProperty = "IsEditable";

        #endregion Public properties values

        #region Public properties

        public bool IsClickable
        {
            get { return OriginalField.IsClickable; }
        }

        public bool IsReadOnly
        {
            get { return OriginalField.IsReadOnly; }
        }

        public IdentificationField OriginalField { get; private set; }

        public int Id
        {
            get { return OriginalField.Id; }
        }

        public int MaxLength
        {
            get { return OriginalField.MaxLength; }
        }

        public int Order
        {
            get { return OriginalField.Order; }
        }

        public string Name
        {
            get { return OriginalField.Name; }
        }

        public string Value
        {
            get { return _value; }
            // Writes through to the model first and flags the identification dirty only on a real
            // difference. The constructor assigns the model's own value, so that first assignment
            // never calls the dirty callback.
            set
            {
                if (OriginalField.Value != value)
                {
                    OriginalField.Value = value;
                    _setIdentificationDirty();
                }
                ChangeProperty(ValueProperty, value, ref _value);
            }
        }

        public string CustomIdentifier
        {
            get { return _customIdentifier; }
            // Private, so it is changed only by the constructor and by the nested synchronizer in
            // Register and Submit.
            private set
            {
                if (OriginalField.CustomIdentifier != value)
                {
                    OriginalField.CustomIdentifier = value;
                    _setIdentificationDirty();
                }

                ChangeProperty(CustomIdentifierProperty, value, ref _customIdentifier);
            }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            private set { ChangeProperty(IsEditableProperty, value, ref _isEditable); }
        }

        public int SelectedIdentifier
        {
            get { return _selectedIdentifier; }
            set { ChangeProperty(SelectedIdentifierProperty, value, ref _selectedIdentifier); }
        }

        public List<string> IdentifiersList
        {
            get { return _identifiersList; }
            private set { ChangeProperty(IdentifiersListProperty, value, ref _identifiersList); }
        }

        #endregion Public properties

        #region Constructors
        /// <summary>
        /// Order matters here. Register reads Name and CustomIdentifier, so the identifier is
        /// copied from the model before registering. Register may then replace an empty identifier
        /// with the field name, which writes the model and marks it dirty. IdentifiersList stays
        /// null until the owner calls RefreshAllRegistredField after all fields are registered.
        /// </summary>
        public IdentificationFieldViewModel(IdentificationField originalField, IdentificationIncrement increment,
            IUserMessageHandler userMessageViewModel, Action setIdentificationDirty, CustomIdentifierSynchronizer synchronizer)
        {
            OriginalField = originalField;
            _increment = increment;
            _userMessageViewModel = userMessageViewModel;
            _setIdentificationDirty = setIdentificationDirty;
            _synchronizer = synchronizer;

            Value = OriginalField.Value;
            CustomIdentifier = OriginalField.CustomIdentifier;
            // Follows the model's IsNone result and is recomputed after each accepted submission.
            IsEditable = !OriginalField.IsNone();

            SelectedIdentifier = -1;

            _synchronizer.Register(this);
        }
        #endregion Constructors

        #region Public interfaces

        /// <summary>
        /// Shared bookkeeping for one identification's fields: the predefined identifiers, which of
        /// them are taken, and the fields whose pickers it fills.
        /// </summary>
        public class CustomIdentifierSynchronizer
        {
            /// <summary>
            /// Predefined picker entries in display order; FieldNone and the edit-custom entry are
            /// the last two.
            /// </summary>
            private readonly List<string> _allCustomIdentifierFields;
            /// <summary>
            /// Upper-cased identifiers currently held by registered fields, compared
            /// case-insensitively through ToUpper. Register skips the exact FieldNone text, and
            /// Submit stores FieldNone without adding it.
            /// </summary>
            private readonly List<string> _usedCustomIdentifierFieldsUpper;
            private readonly List<IdentificationFieldViewModel> _registredFields;

            /// <summary>
            /// Display text of the picker entry that opens custom entry. RefreshAllRegistredField
            /// removes it from the list of a field that already holds free text.
            /// </summary>
            private readonly string _fieldAddCustom = null;
            public CustomIdentifierSynchronizer()
            {
                _fieldAddCustom = FipResources.Get("EditCustomField");

                _allCustomIdentifierFields = new List<string>()
                {
                    FipResources.Get("AutoNamingOLT_Invariant"),
                    FipResources.Get("AutoNamingONT_Invariant"),
                    FipResources.Get("AutoNamingFDH_Invariant"),
                    FipResources.Get("AutoNamingDropTerminal_Invariant"),
                    FipResources.Get("AutoNamingSplitter_Invariant"),
                    FipResources.Get("AutoNamingCableID_Invariant"),
                    FipResources.Get("AutoNamingFiberID_Invariant"),
                    FipResources.Get("AutoNamingLocation_Invariant"),
                    FipResources.Get("AutoNamingLocationA_Invariant"),
                    FipResources.Get("AutoNamingLocationB_Invariant"),
                    FipResources.Get("AutoNamingConnectorId_Invariant"),
                    FipIdentificationNames.FieldNone,
                    _fieldAddCustom
                };

                _usedCustomIdentifierFieldsUpper = new List<string>();
                _registredFields = new List<IdentificationFieldViewModel>();
            }

            /// <summary>
            /// A field whose Name is not a predefined identifier is ignored and gets no picker
            /// list; the method returns false, and the constructor discards that result. An empty
            /// or null identifier defaults to the field's name, so a field named X with no
            /// identifier gets X and reserves it. A FieldNone identifier is registered without
            /// reserving anything.
            /// </summary>
            public bool Register(IdentificationFieldViewModel identificationField)
            {
                var fieldName = identificationField.Name;
                if (!_allCustomIdentifierFields.Contains(fieldName))
                    return false;

                var customId = identificationField.CustomIdentifier;
                if (FipIdentificationNames.FieldNone != customId)
                {
                    if (string.IsNullOrEmpty(customId))
                    {
                        identificationField.CustomIdentifier = customId = fieldName;
                    }

                    _usedCustomIdentifierFieldsUpper.Add(customId.ToUpper());
                }

                _registredFields.Add(identificationField);
                return true;
            }

            /// <summary>
            /// Keeps the predefined order. The field's own identifier passes the filter by exact
            /// match, so its current entry stays selectable while entries held by other fields drop
            /// out.
            /// </summary>
            private List<string> GetUnusedList(string identifierToAdd)
            {
                var result = new List<string>();
                foreach (var customId in _allCustomIdentifierFields)
                {
                    if (!_usedCustomIdentifierFieldsUpper.Contains(customId.ToUpper()) || identifierToAdd == customId)
                    {
                        result.Add(customId);
                    }
                }
                return result;
            }

            /// <summary>
            /// When a field holds free text that is not in its list, that text replaces the
            /// edit-custom entry at the end and is selected. For example, identifier "Rack 7" gives
            /// the unused names followed by "Rack 7", with the last index selected.
            /// MustPromptCustomIdentifier treats that last position as the custom option.
            /// </summary>
            public void RefreshAllRegistredField()
            {
                foreach (var registredField in _registredFields)
                {
                    var unusedList = GetUnusedList(registredField.CustomIdentifier);
                    var index = unusedList.IndexOf(registredField.CustomIdentifier);
                    if (index < 0)
                    {
                        unusedList.Remove(_fieldAddCustom);
                        unusedList.Add(registredField.CustomIdentifier);
                        index = unusedList.Count - 1;
                    }

                    registredField.IdentifiersList = unusedList;
                    registredField.SelectedIdentifier = index;
                }
            }

            /// <summary>
            /// Rejects an identifier held by another field, comparing case-insensitively, but lets
            /// a field resubmit its own identifier in any casing. customIdentifier must not be
            /// null, because ToUpper runs before the empty check. When accepted, the old identifier
            /// is released first. An empty or None value then clears the field to FieldNone,
            /// empties Value, drops the field from the filename and deactivates its increment; any
            /// other value is stored and reserved. Every picker is refreshed so the other fields
            /// see the change.
            /// </summary>
            public bool Submit(IdentificationFieldViewModel identificationField, IdentificationIncrement increment, string customIdentifier)
            {
                var oldCustomId = identificationField.CustomIdentifier;

                if (_usedCustomIdentifierFieldsUpper.Contains(customIdentifier.ToUpper()) &&
                    string.Compare(oldCustomId, customIdentifier, StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    return false;
                }

                // Releasing before reserving means a case-only rename, such as "rack" to "Rack",
                // ends with a single reserved entry.
                _usedCustomIdentifierFieldsUpper.Remove(oldCustomId.ToUpper());
                if (string.IsNullOrEmpty(customIdentifier) || FipIdentificationNames.FieldNone.Equals(customIdentifier, StringComparison.CurrentCultureIgnoreCase))
                {
                    identificationField.CustomIdentifier = FipIdentificationNames.FieldNone;
                    identificationField.Value = string.Empty;
                    identificationField.OriginalField.IncludeInFilename = false;
                    if (increment != null)
                    {
                        increment.Active = false;
                    }
                }
                else
                {
                    identificationField.CustomIdentifier = customIdentifier;
                    _usedCustomIdentifierFieldsUpper.Add(customIdentifier.ToUpper());
                }

                RefreshAllRegistredField();

                return true;
            }
        }

        /// <summary>
        /// Trims the text, cuts it to 30 characters and rejects any forbidden character with an
        /// invalid-character message before the synchronizer sees it. For example, "  A/B  " trims
        /// to "A/B" and fails on the slash. A duplicate gets the already-added message. Returns
        /// true only when the synchronizer accepts the text.
        /// </summary>
        public bool SubmitCustomIdentifier(string customIdentifier)
        {
            customIdentifier = customIdentifier.Trim();

            if (customIdentifier.Length > CustomIdMaxChars)
            {
                customIdentifier = customIdentifier.Substring(0, CustomIdMaxChars);
            }

            var invalidRegexp = new Regex(InvalidChars);

            if (invalidRegexp.IsMatch(customIdentifier))
            {
                _userMessageViewModel.SetMessage(UserMessageType.CustomIdInvalidcharacter);
                return false;
            }

            if (_synchronizer.Submit(this, _increment, customIdentifier))
            {
                // Recomputed because Submit may have switched the field to or from FieldNone.
                IsEditable = !OriginalField.IsNone();
                return true;
            }

            _userMessageViewModel.SetMessage(UserMessageType.FipIdAlreadyAdded);
            return false;
        }

        /// <summary>
        /// Requires IdentifiersList to have been filled by a refresh. Choosing the last entry tells
        /// the caller to prompt, passing the current identifier as the starting text. Any other
        /// valid index is submitted at once and false is returned; -1 submits nothing. A rejected
        /// pick leaves the picker on the chosen entry, because the refresh runs only on success.
        /// </summary>
        public bool MustPromptCustomIdentifier(out string customIdentifier)
        {
            customIdentifier = string.Empty;

            // custom option selected in picker
            if (SelectedIdentifier == IdentifiersList.Count - 1)
            {
                customIdentifier = CustomIdentifier;
                return true;
            }

            if (SelectedIdentifier >= 0 && SelectedIdentifier < IdentifiersList.Count)
            {
                SubmitCustomIdentifier(IdentifiersList[SelectedIdentifier]);
            }
            return false;
        }

        /// <summary>
        /// Resubmits the current identifier, which passes the duplicate check as the field's own.
        /// The refresh that follows moves every picker selection back to match. When the identifier
        /// is FieldNone, this again clears Value and deactivates the increment.
        /// </summary>
        public void RevertToPreviousCustomIdentifier()
        {
            SubmitCustomIdentifier(CustomIdentifier);
        }

        /// <summary>
        /// The model field does the validation; its result is returned unchanged.
        /// </summary>
        public string Validate(String value)
        {
            return OriginalField.Validate(value);
        }

        #endregion Public interfaces
    }
}
