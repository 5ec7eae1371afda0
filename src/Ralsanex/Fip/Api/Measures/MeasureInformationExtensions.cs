/*
 * Extension methods that decide whether job, fiber and cable information is filled in, compare two
 * such records, and copy them from a CMAX V2 measure onto each of its power meter measures. A
 * record counts as empty when it is null or any required field is missing, and two empty records
 * compare as equal regardless of their other fields. RefreshPowerMeterInformation relies on these
 * comparisons to replace only the sections that differ and reports whether it replaced any.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Kernos.Optical;
using Ralsanex.Fip.Extensions;

namespace Ralsanex.Fip.Api.Measures
{
    public static class MeasureInformationExtensions
    {
        public static bool IsEmpty(this JobInformation jobInformation)
        {
            if (jobInformation == null)
            {
                return true;
            }

            // Any one missing field makes the whole record empty; for example, Id "J1" with an
            // empty CompanyName is treated like null.
            return
                string.IsNullOrEmpty(jobInformation.Id) ||
                string.IsNullOrEmpty(jobInformation.CompanyName) ||
                string.IsNullOrEmpty(jobInformation.CustomerName);
        }

        public static bool HasSameValues(this JobInformation jobInformation1, JobInformation jobInformation2)
        {
            // Empty records compare equal to each other even when their filled fields differ, so a
            // record with Id "A" and no customer matches a null record.
            if (jobInformation1.IsEmpty())
            {
                return jobInformation2.IsEmpty();
            }

            if (jobInformation2.IsEmpty())
            {
                return false;
            }

            return
                jobInformation1.Id == jobInformation2.Id &&
                jobInformation1.CompanyName == jobInformation2.CompanyName &&
                jobInformation1.CustomerName == jobInformation2.CustomerName;
        }

        public static bool IsEmpty(this FiberInformation fiberInformation)
        {
            if (fiberInformation == null)
            {
                return true;
            }

            // Direction None counts as missing, so a fiber with both locations set but no
            // direction is empty.
            return
                string.IsNullOrEmpty(fiberInformation.Id) ||
                string.IsNullOrEmpty(fiberInformation.LocationA) ||
                string.IsNullOrEmpty(fiberInformation.LocationB) ||
                fiberInformation.LocationsDirection == LocationsDirection.None;
        }

        public static bool HasSameValues(this FiberInformation fiberInformation1, FiberInformation fiberInformation2)
        {
            if (fiberInformation1.IsEmpty())
            {
                return fiberInformation2.IsEmpty();
            }

            if (fiberInformation2.IsEmpty())
            {
                return false;
            }

            return
                fiberInformation1.Id == fiberInformation2.Id &&
                fiberInformation1.LocationA == fiberInformation2.LocationA &&
                fiberInformation1.LocationB == fiberInformation2.LocationB &&
                fiberInformation1.LocationsDirection == fiberInformation2.LocationsDirection;
        }

        public static bool IsEmpty(this CableInformation cableInformation)
        {
            if (cableInformation == null)
            {
                return true;
            }

            // Only Id decides whether a cable record is empty.
            return string.IsNullOrEmpty(cableInformation.Id);
        }

        public static bool HasSameValues(this CableInformation cableInformation1, CableInformation cableInformation2)
        {
            if (cableInformation1.IsEmpty())
            {
                return cableInformation2.IsEmpty();
            }

            if (cableInformation2.IsEmpty())
            {
                return false;
            }

            return cableInformation1.Id == cableInformation2.Id;
        }

        public static void SetPowerMeterUnitInformation(this PMMeasureCollection measures, string powerMeterName, string powerMeterSerialNumber)
        {
            if (measures == null)
            {
                return;
            }

            // True only when both values are null or empty; if just one is given, the other is
            // still written as is.
            var isEmptyPowerMeterInformation = string.IsNullOrEmpty(powerMeterName) && string.IsNullOrEmpty(powerMeterSerialNumber);

            foreach (var pmMeasure in measures)
            {
                // Measures without unit information get a new one only when there is something to
                // store, while existing units are overwritten even with empty values.
                if (pmMeasure.UnitA == null)
                {
                    if (isEmptyPowerMeterInformation)
                    {
                        continue;
                    }

                    pmMeasure.UnitA = new UnitInformation();
                }

                pmMeasure.UnitA.ModelName = powerMeterName;
                pmMeasure.UnitA.SerialNumber = powerMeterSerialNumber;
            }
        }

        public static bool RefreshPowerMeterInformation(this CmaxV2Measure measure, PMMeasureCollection pmMeasures)
        {
            if (pmMeasures == null)
            {
                return false;
            }

            var changedSomethign = false;

            foreach (var pmmeasure in pmMeasures)
            {
                // A missing source section resets the power meter section to a new blank record
                // only if it is not already empty, so the change flag stays false when nothing
                // differs.
                if (measure.JobInformation == null)
                {
                    if (!pmmeasure.JobInformation.IsEmpty())
                    {
                        pmmeasure.JobInformation = new JobInformation();
                        changedSomethign = true;
                    }
                }
                else if (!measure.JobInformation.HasSameValues(pmmeasure.JobInformation))
                {
                    // Cloned so each power meter measure owns its own copy rather than sharing the
                    // source record.
                    pmmeasure.JobInformation = (JobInformation)measure.JobInformation.Clone();
                    changedSomethign = true;
                }

                if (measure.FiberInformation == null)
                {
                    if (!pmmeasure.FiberInformation.IsEmpty())
                    {
                        pmmeasure.FiberInformation = new FiberInformation();
                        changedSomethign = true;
                    }
                }
                else if (!measure.FiberInformation.HasSameValues(pmmeasure.FiberInformation))
                {
                    pmmeasure.FiberInformation = (FiberInformation)measure.FiberInformation.Clone();
                    changedSomethign = true;
                }

                if (measure.CableInformation == null)
                {
                    if (!pmmeasure.CableInformation.IsEmpty())
                    {
                        pmmeasure.CableInformation = new CableInformation();
                        changedSomethign = true;
                    }
                }
                else if (!measure.CableInformation.HasSameValues(pmmeasure.CableInformation))
                {
                    pmmeasure.CableInformation = (CableInformation)measure.CableInformation.Clone();
                    changedSomethign = true;
                }

                // Runs for every power meter measure, and whatever it changes is not reflected in
                // the returned flag.
                measure.SynchronizeCustomIDCollections(pmmeasure);
            }

            // True when at least one section of at least one power meter measure was replaced.
            return changedSomethign;
        }

        public static void CreatePowerMeterInformation(this PMMeasureCollection pmMeasures)
        {
            // Replaces all five information sections on every measure with new blank objects,
            // discarding any existing values.
            foreach (var measure in pmMeasures)
            {
                measure.FiberInformation = new FiberInformation();
                measure.CableInformation = new CableInformation();
                measure.JobInformation = new JobInformation();
                measure.LocationInformation = new LocationInformation();
                measure.UnitA = new UnitInformation();
            }
        }
    }
}
