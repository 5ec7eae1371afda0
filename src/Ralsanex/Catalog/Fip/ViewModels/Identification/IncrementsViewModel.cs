/*
 * Manages the increments used in autonaming as a destination zone, where each increment can be
 * activated, deactivated and moved to a position among the active ones. SetActive records whether
 * the call changed activation or only reordered, and renumbers the other active increments when
 * needed. It then synchronises them, selects the changed increment and counts the modification.
 * PrepareToLeave announces leaving through the Leaving property name before the base class runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;

namespace Ralsanex.Catalog.Fip.ViewModels.Identification
{
    public class IncrementsViewModel : TabbedIncrementsViewModel<IncrementsViewModel.MyIncrementViewModel>, IDestinationZoneViewModel
    {
        public const string PropertyLeaving = "Leaving";
        private readonly IUserMessageHandler _userMessageViewModel;
        public string ZoneDescription => Ralsanex.Fip.Resources.Properties.Fip.FipResources.Get("IncrementsActiveZoneDescription");
        /// <summary>
        /// Set by SetActive when an increment that was already active is moved rather than newly
        /// activated.
        /// </summary>
        public bool Reorder { get; private set; }
        public IncrementsViewModel(IUserMessageHandler userMessageViewModel,
            IdentificationProxy identificationProxy) : base(identificationProxy)
        {
            _userMessageViewModel = userMessageViewModel;
        }

        protected override MyIncrementViewModel CreateTypedIncrement(IdentificationIncrement increment)
        {
            return new MyIncrementViewModel(increment, _userMessageViewModel);
        }

        public List<IZoneElementViewModel> GetElements()
        {
            return Increments.Cast<IZoneElementViewModel>().ToList();
        }

        public List<int> GetInactiveElements()
        {
            return Increments.Where(x => !x.Active).Select(x => x.Id).ToList();
        }

        /// <summary>
        /// Deactivating an increment that was already inactive returns early, without renumbering
        /// or counting a modification.
        /// </summary>
        public void SetActive(int elementId, bool active, int order)
        {
            Reorder = false;
            ActiveChange = false;

            var vm = Increments.FirstOrDefault(x => x.Id == elementId);
            var isActive = vm.Active;

            vm.Active = active;

            if (!active)
            {
                if (!isActive)
                    return;

                ActiveChange = true;
                RefreshSelectedIncrement();
            }
            else
            {
                if (isActive)
                    Reorder = true;
                else
                    ActiveChange = true;
            }

            List<int> activeIncrements = GetActiveElements();

            // When activation changed, the upper bound is the list count; otherwise it is the
            // count minus one. A negative order means the last slot, and the result never goes
            // below zero.
            int max = ActiveChange ? activeIncrements.Count : activeIncrements.Count - 1;

            if (order < 0)
                order = max;
            else
                order = Math.Min(order, max);

            order = Math.Max(order, 0);

            // Only a pure move renumbers the others, skipping the slot kept for the moved element.
            // Example: active ids 5, 7, 9 with 9 moved to order 0 give 5 the order 1 and 7 the
            // order 2, then 9 gets 0.
            if (Reorder)
            {
                int newOrder = 0;
                for (int index = 0; index < activeIncrements.Count; index++)
                {
                    if (activeIncrements[index] != elementId)
                    {
                        if (newOrder == order)
                            newOrder++;

                        var viewModel = Increments.FirstOrDefault(x => x.Id == activeIncrements[index]);
                        viewModel.Order = newOrder++;
                    }
                }
            }

            // Set even when deactivating, using the clamped value from above.
            vm.Order = order;

            SynchroniseActiveIncrements();
            SelectedIncrementId = vm.Id;
            ModificationCount++;
        }

        public static string GetTitle()
        {
            return Ralsanex.Fip.Resources.Properties.Optical.OpticalResources.Get("AutoNamingIncrementEditDialogName");
        }

        public IncrementViewModel GetSelectedIncrement()
        {
            return Increments.FirstOrDefault(x => x.Id == SelectedIncrementId);
        }

        /// <summary>
        /// Listeners on Leaving are notified before the base leave preparation runs.
        /// </summary>
        public override void PrepareToLeave()
        {
            OnPropertyChanged(PropertyLeaving);

            base.PrepareToLeave();
        }

        public override void Leave()
        {
            base.Leave();
            string filename = string.Empty;
            foreach (var activeIncrement in GetActiveElements())
            {
                var increment = Increments.First(x => x.Id.Equals(activeIncrement));
                filename += increment.Name + "  ";
            }
        }

        /// <summary>
        /// This explicit interface member forwards to the inherited GetActiveElements.
        /// </summary>
        List<int> IDestinationZoneViewModel.GetActiveElements()
        {
            return GetActiveElements();
        }

        /// <summary>
        /// Exposes Name, CanClose and IsActive of the base increment view model through the zone
        /// interface.
        /// </summary>
        public class MyIncrementViewModel : IncrementViewModel, IZoneElementViewModel
        {
            public MyIncrementViewModel(IdentificationIncrement increment, IUserMessageHandler userMessageViewModel) : base(increment, userMessageViewModel)
            {
            }

            string IZoneElementViewModel.Name => Name;
            bool IZoneElementViewModel.CanClose => CanClose;
            bool IZoneElementViewModel.IsActive => IsActive;
        }
    }
}
