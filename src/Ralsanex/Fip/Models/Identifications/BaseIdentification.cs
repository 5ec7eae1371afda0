/*
 * Stores an identification's fields by numeric id, with a separate index of custom fields and an
 * increment record per field, and tracks whether incoming values changed any increment. Derived
 * types register a field with AddField before calling AddIncrement for it, because the increment
 * lookup reads the field table. ChangeAllValue pushes values into matching increments and sets the
 * dirty flag when any of them changes. CommitChanges then clears the flag and bumps UpdateCount,
 * the only member here that raises a change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Identifications
{
    public class BaseIdentification : NotifierObject
    {
        public static string PropertyUpdateCount = "UpdateCount";

        /// <summary>
        /// Keyed by field id, so a later field with the same id replaces the earlier one.
        /// </summary>
        readonly Dictionary<int, IdentificationField> _fields;
        readonly Dictionary<int, IdentificationField> _customFields;
        /// <summary>
        /// Keyed by the field instance, so lookups depend on the field's equality rather than on
        /// its id.
        /// </summary>
        readonly Dictionary<IdentificationField, IdentificationIncrement> _increments;

        bool _isDirty;
        /// <summary>
        /// SuspendDirtyValidation takes this snapshot and ResumeDirtyValidation restores it, so any
        /// dirty change made in between is discarded.
        /// </summary>
        bool _isDirtyBackup;
        int _updateCount;
        
        public bool SupportIncrement { get; private set; }
        
        public string Separator { get; set; }

        public BaseIdentification(bool supportIncrement, string separator)
        {
            SupportIncrement = supportIncrement;
            Separator = separator;
            _fields = new Dictionary<int, IdentificationField>();
			_customFields = new Dictionary<int, IdentificationField>();
            _increments = new Dictionary<IdentificationField, IdentificationIncrement>();
        }

        protected IdentificationField GetField(IdentificationEnum id)
        {
            return GetField<IdentificationField>(id);
        }

        protected T GetField<T>(IdentificationEnum id) where T : IdentificationField
        {
            return GetField<T>((int) id);
        }

        protected T GetField<T>(int id) where T : IdentificationField
        {
            // Throws KeyNotFoundException when the id was never added, and returns null when the
            // stored field is not a T; FindField is the lookup that does not throw.
            return _fields[id] as T;
        }

        protected void AddField(IdentificationField field)
        {
            // A custom field is also indexed in _customFields under the same id.
            _fields[field.Id] = field;
			if (field.CustomField)
			{
				_customFields[field.Id] = field;
			}
        }

        protected void AddIncrement(IdentificationEnum id)
        {
            AddIncrement((int) id);
        }

        protected void AddIncrement(int id)
        {
            // Throws KeyNotFoundException unless the field was added first. The new increment's
            // order is the count before insertion, so the first gets 0 and the second gets 1; its
            // initial active state copies the field's IncrementActive.
            var identificationField = _fields[id];
            _increments[identificationField] = new IdentificationIncrement(identificationField, identificationField.IncrementActive, _increments.Count);
        }

        protected void AddIncrement(IdentificationField field, IdentificationIncrement increment)
        {
            // Only an instance already registered through AddField may carry an increment.
            if (!_fields.ContainsValue(field))
            {
                throw new Exception("IdentificationField must exist to ad increment");
            }

            _increments[field] = increment;
        }

        public IdentificationIncrement GetIncrement(IdentificationField field)
        {
            IdentificationIncrement result;
            if (_increments.TryGetValue(field, out result))
            {
                return result;
            }
            return null;
        }

        public List<IdentificationIncrement> GetAllIncrements()
        {
            // Increments whose IsNone is true are left out of this list and of
            // GetActiveIncrements.
            return _increments.Values.Where(x => !x.IsNone()).ToList();
        }

        public List<IdentificationIncrement> GetActiveIncrements()
        {
            return _increments.Values.Where(x => x.Active && !x.IsNone()).ToList();
        }

        public List<IdentificationField> GetAllFields()
        {
            return _fields.Values.ToList();
        }

        public List<IdentificationField> GetCustomFields()
        {
            return _customFields.Values.ToList();
        }

        public List<IdentificationField> GetNonEmptyFields()
        {
            return _fields.Values.Where(identificationField => !identificationField.IsNoneOrEmpty()).ToList();
        }

        public void ChangeAllValue(IEnumerable<IIncrementField> fieldsCommit)
        {
            var changed = false;

            var cachedIncrements = _increments.Values;
            foreach (var commitField in fieldsCommit)
            {
                
                // Matching is by increment Id, not by dictionary key; a commit field with no
                // matching increment is ignored.
                var increment = cachedIncrements.FirstOrDefault(x => x.Id == commitField.Id);
                if (increment != null && increment.Commit(commitField))
                {
                    changed = true;
                }
            }

            // The dirty flag is only raised here, never cleared, so a later batch with no changes
            // keeps it set until CommitChanges.
            if (changed)
            {
                IsDirty = true;
            }
        }

        public void CommitChanges()
        {
            IsDirty = false;
            UpdateCount++;
        }

        public int UpdateCount
        {
            get => _updateCount;
            set => this.ChangeProperty(PropertyUpdateCount, value, ref _updateCount);
        }

        public bool IsDirty
        {
            get => _isDirty;
            // Plain assignment with no change notification, unlike UpdateCount.
            set { _isDirty = value; }
        }

        public void SuspendDirtyValidation()
        {
            _isDirtyBackup = _isDirty;
        }

        public void ResumeDirtyValidation()
        {
            _isDirty = _isDirtyBackup;
        }

        public IdentificationField FindField(IdentificationEnum id)
        {
            return FindField((int) id);
        }

        public IdentificationField FindField(int fieldId)
        {
            IdentificationField result;
            if (_fields.TryGetValue(fieldId, out result))
            {
                return result;
            }
            return null;
        }

        public override void Dispose()
        {
            _fields.Clear();
            _increments.Clear();
            base.Dispose();
        }
    }
}
