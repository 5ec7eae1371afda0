/*
 * Combines several enumerators into one. Before each query it rebuilds the list of children whose
 * Running is true, so a child that stops or starts is picked up on the next call. Support and
 * connect checks pass when any running child agrees; GetFips concatenates the children's results.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Api.Fip
{
    internal class FipEnumerators : FipEnumeratorBase
    {
        private readonly FipEnumeratorBase[] _allEnumerators;
        private readonly List<FipEnumeratorBase> _runningEnumerators;

        /// <summary>
        /// Uses the parameterless base constructor, so Mode keeps its default value.
        /// </summary>
        public FipEnumerators(FipEnumeratorBase[] enumerators)
        {
            _allEnumerators = enumerators;
            _runningEnumerators = new List<FipEnumeratorBase>();
        }

        public override bool Running
        {
            get
            {
                RefreshRunningEnumerators();
                return _runningEnumerators.Any();
            }
        }

        public override bool SupportMode(FipMode mode)
        {
            RefreshRunningEnumerators();
            return _runningEnumerators.Any(runningEnumerator => runningEnumerator.SupportMode(mode));
        }

        public override IList<FipDescriptor> GetFips(FipFilter filter)
        {
            RefreshRunningEnumerators();
            var fipDescriptors = new List<FipDescriptor>();
            foreach (var runningEnumerator in _runningEnumerators)
            {
                // Results are appended in array order and duplicates across children are kept.
                var descriptors = runningEnumerator.GetFips(filter);
                fipDescriptors.AddRange(descriptors);
            }
            return fipDescriptors;
        }

        public override bool CanConnect(FipDescriptor descriptor)
        {
            RefreshRunningEnumerators();
            return _runningEnumerators.Any(runningEnumerator => runningEnumerator.CanConnect(descriptor));
        }

        private void RefreshRunningEnumerators()
        {
            // Cleared and refilled on every public call rather than cached between calls.
            _runningEnumerators.Clear();
            foreach (var enumerator in _allEnumerators)
            {
                if (!enumerator.Running) continue;
                _runningEnumerators.Add(enumerator);
            }
        }
    }
}
