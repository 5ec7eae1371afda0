/*
 * Lists the simulated probes of one connection mode, building a descriptor for each from the
 * simulation config through the subclass's GetFipDescriptor. The list is cached. It is rebuilt
 * only when a descriptor has marked it dirty or the simulation environment reports a change since
 * the last rebuild, whose time is kept in ChangedDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    internal abstract class FipEnumeratorMock : FipEnumeratorBase
    {
        protected abstract FipDescriptor GetFipDescriptor(SimulationConfig.Fip fip);

        protected SimulationConfig SimulationConfig { get; private set; }

        public FipEnumeratorMock(FipMode fipMode, SimulationConfig simulationConfig)
            : base(fipMode)
        {
            if (simulationConfig == null)
            {
                throw new ArgumentNullException("simulationConfig");
            }
            SimulationConfig = simulationConfig;
        }

        /// <summary>
        /// Holds the environment change time seen at the last rebuild; it keeps its default value
        /// until the first rebuild.
        /// </summary>
        protected DateTime ChangedDate;

        private bool _dirty;

        public override IList<FipDescriptor> GetFips(FipFilter filter)
        {
            if (!CanGetFips(filter))
            {
                // When the filter is rejected, the shared empty list is returned and no rebuild
                // happens.
                return EmptyDescriptorsList;
            }

            if (_dirty || SimulationEnvironment.ChangedSince(ChangedDate))
            {
                UpdateDescriptors();
                _dirty = false;
            }
            return Descriptors;
        }

        public void SetDirty(FipDescriptor fipDescriptor)
        {
            // The removal takes effect immediately, so until the next GetFips call the list lacks
            // this descriptor.
            Descriptors.Remove(fipDescriptor);
            _dirty = true;
        }

        private void UpdateDescriptors()
        {
            // A rebuild replaces every descriptor with new instances; descriptors returned earlier
            // are not reused.
            Descriptors.Clear();

            // Only config entries whose mode matches this enumerator's mode become descriptors.
            var simFips = this.SimulationConfig.Fips.Where(x => x.FipMode == Mode);

            if (simFips != null)
            {
                Descriptors.AddRange(simFips.Select(x => GetFipDescriptor(x)).ToList());
            }
            // The time is read from the environment after the rebuild, so the next ChangedSince
            // check compares against it.
            ChangedDate = SimulationEnvironment.ChangedDate;
        }
    }
}
