/*
 * Base for probe enumerators. Each one has a mode, a Running flag that starts true, and a reusable
 * descriptor list that subclasses fill. Mode checks compare against the enumerator's own mode.
 * MergeDescriptors reconciles that list against a fresh set of serial numbers and returns the ones
 * that still need descriptors.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Fip
{
    internal abstract class FipEnumeratorBase
    {
        /// <summary>
        /// Static and shared across all enumerators, so callers must not add to it.
        /// </summary>
        protected static readonly List<FipDescriptor> EmptyDescriptorsList = new List<FipDescriptor>();

        protected readonly List<FipDescriptor> Descriptors;
        private bool _running;

        public abstract IList<FipDescriptor> GetFips(FipFilter filter);
        protected FipMode Mode { get; private set; }

        protected FipEnumeratorBase()
        {
            _running = true;
            Descriptors = new List<FipDescriptor>();
        }

        protected FipEnumeratorBase(FipMode mode) : this()
        {
            Mode = mode;
        }

        public virtual bool Running
        {
            get => _running;
            protected set => _running = value;
        }

        public virtual bool SupportMode(FipMode mode) => Mode == mode;

        /// <summary>
        /// A descriptor is connectable when a fresh GetFips for its transport lists the same serial
        /// number; any mode other than Bluetooth is searched with the Wifi filter.
        /// </summary>
        public virtual bool CanConnect(FipDescriptor descriptor) => GetFips(descriptor.Mode == FipMode.Bluetooth
                                                                     ? FipFilter.Bluetooth
                                                                     : FipFilter.Wifi)
                                                                 .Any(x => x.SerialNumber == descriptor.SerialNumber);

        protected bool CanGetFips(FipFilter filter)
        {
            switch (Mode)
            {
                // The filter is a flag set: with Mode Wifi, a filter of Bluetooth|Wifi passes,
                // while Bluetooth alone does not.
                case FipMode.Bluetooth: return (filter & FipFilter.Bluetooth) != 0;
                case FipMode.Wifi: return (filter & FipFilter.Wifi) != 0;
                default: return false;
            }
        }

        protected List<FipDescriptor> GetEmptyList()
        {
            // Clears and returns the shared Descriptors list itself, not a new list, so earlier
            // results are emptied too.
            Descriptors.Clear();
            return Descriptors;
        }

        protected List<string> MergeDescriptors(string[] currentSerialNumbers)
        {
            var change = new List<string>();
            // Iterates a copy so that removing entries during the loop is allowed; dirty
            // descriptors are dropped even when their serial number is still present.
            foreach (var descriptor in Descriptors.ToArray())
                if (descriptor.Dirty || !currentSerialNumbers.Contains(descriptor.SerialNumber))
                    Descriptors.Remove(descriptor);

            // Example: Descriptors {A, B dirty} with current {A, B, C} removes B and returns [B,
            // C], the serials the caller still has to build descriptors for.
            foreach (var currentSerialNumber in currentSerialNumbers)
                if (Descriptors.FirstOrDefault(x => x.SerialNumber == currentSerialNumber) == null)
                    change.Add(currentSerialNumber);

            return change;
        }
    }
}
