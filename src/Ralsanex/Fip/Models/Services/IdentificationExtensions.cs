/*
 * Extension methods that act on identifications. IncrementIdentification advances the active
 * counters like an odometer, using the Increment helper's wrap result to carry into the next
 * counter. ApplyIdentification copies field values and settings by field name while dirty
 * validation is suspended. The capture-preserving variant wraps that copy and restores the
 * inspection date, analysis date and software version afterwards. SynchronizeListsIndexes gives a
 * new Order to the increments with a given Id.
 */
using System;
using System.Linq;
using Ralsanex.Fip.Models.Identifications;

namespace Ralsanex.Fip.Models.Services
{
    public static class IdentificationExtensions
    {
        /// <summary>
        /// Increment in order, according to their Order property, only the activated and allowed fields
        /// </summary>
        public static void IncrementIdentification(this BaseIdentification identification)
        {
            // Increments run from highest Order down, and each one that wraps back to Start
            // carries into the next. The loop stops at the first increment that does not wrap. For
            // example, if the highest-order counter goes from 3 to 4 with Stop 10, only that
            // counter changes.
            foreach (var nextIncrement in identification.GetActiveIncrements().OrderByDescending(x => x.Order))
            {
                if (!Increment(nextIncrement))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Update values in current identification fields with values from rhsIdentification (matching the fields by name)
        /// These always update whether the field is editable or not.
        /// </summary>
        /// <param name="rhsIdentification">The identification from which we get the values to set in lhsIdentification</param>
        public static void ApplyIdentification(this BaseIdentification lhsIdentification, BaseIdentification rhsIdentification)
        {
            // Suspended around the whole bulk copy and resumed at the end, so per-field changes
            // are not validated one by one.
            lhsIdentification.SuspendDirtyValidation();

            var lhsIdentificationFields = lhsIdentification.GetAllFields();

            foreach (var nextField in rhsIdentification.GetAllFields())
            {
                // Fields match by exact Name, and rhs fields with no lhs counterpart are skipped.
                // If several lhs fields share a name, the first one is used.
                var lhsField = lhsIdentificationFields.FirstOrDefault(x => x.Name == nextField.Name);

                if (lhsField == null)
                {
                    continue;
                }

                // The increment comes from the source identification, so an active source
                // increment formats the copied value.
                var lhsIncrement = rhsIdentification.GetIncrement(nextField);
                
                // Date-time fields copy DateTime instead of Value, which relies on the same-named
                // lhs field also being a DateTimeIdentificationField.
                if (nextField is DateTimeIdentificationField dateTimeIdentificationField)
                {
                    (lhsField as DateTimeIdentificationField).DateTime = dateTimeIdentificationField.DateTime;
                }
                else
                {
                    lhsField.Value = GetValue(nextField, lhsIncrement);
                }

                lhsField.CustomIdentifier = nextField.CustomIdentifier;
                lhsField.IncludeInFilename = nextField.IncludeInFilename;
                lhsField.IncrementActive = nextField.IncrementActive;
                lhsField.Order = nextField.Order;
                lhsField.OrderInAutonaming = nextField.OrderInAutonaming;
            }

            lhsIdentification.ResumeDirtyValidation();
        }

        public static void ApplyIdentificationAndPreserveCapture(this FipIdentification lhsIdentification, BaseIdentification rhsIdentification)
        {
            // Capture specific we do not want to alter when setting capture identification field values
            string AnalysisSoftwareVersion = lhsIdentification.AnalysisSoftwareVersion;
            DateTime InspectionDate = lhsIdentification.InspectionDate;
            DateTime AnalysisDate = lhsIdentification.AnalysisDate;

            ApplyIdentification(lhsIdentification, rhsIdentification);

            // Set the Capture specific properties back to their original values
            lhsIdentification.InspectionDate = InspectionDate;
            lhsIdentification.AnalysisSoftwareVersion = AnalysisSoftwareVersion;
            lhsIdentification.AnalysisDate = AnalysisDate;
        }

        public static void SynchronizeListsIndexes(this FipIdentification identification, int id, int newOrder)
        {
            foreach (var nextIncrement in identification.GetAllIncrements())
            {
                // Every increment with this Id gets the new order, and nothing changes when none
                // matches.
                if (nextIncrement.Id == id)
                {
                    nextIncrement.Order = newOrder;
                }
            }
        }

        private static string GetValue(IdentificationField nextField, IdentificationIncrement increment)
        {
            // With no increment, or an inactive one, the raw field value is copied unchanged.
            if (increment == null || !increment.Active)
            {
                return nextField.Value;
            }

            return increment.FormatFieldValue(nextField.Value);
        }

        private static bool Increment(IdentificationIncrement increment)
        {
            var loopedBackOnStart = false;
            // The direction comes from Start versus Stop. For example, ascending with Start 1,
            // Stop 3, Step 1 and Value 3 gives 4, which exceeds 3, so the value resets to 1 and
            // the method returns true. When Start equals Stop the descending branch runs, and with
            // Step above zero it wraps on every call.
            if (increment.Start < increment.Stop)
            {
                increment.Value += increment.Step;
                if (increment.Value > increment.Stop)
                {
                    increment.Value = increment.Start;
                    loopedBackOnStart = true;
                }
            }
            else 
            {
                increment.Value -= increment.Step;
                if (increment.Value < increment.Stop)
                {
                    increment.Value = increment.Start;
                    loopedBackOnStart = true;
                }
            }

            // True means the counter wrapped, which tells IncrementIdentification to carry into
            // the next counter.
            return loopedBackOnStart;
        }
    }
}
