/*
 * Base for tabs that edit an identification's increments. Enter builds one view model per
 * increment, ordered by Id, through the abstract CreateIncrement. It then renumbers the active
 * increments, builds a notice and picks a selected increment. PrepareToLeave writes every
 * increment back to the current identification. The generic subclass lets derived tabs return a
 * typed increment while the base keeps working with IncrementViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Resources.Properties.Optical;

namespace Ralsanex.Fip.ViewModels.ViewModels.Identifications
{
    public abstract class TabbedIncrementsViewModel : TabbedViewModel
    {
        private readonly IdentificationProxy _identificationProxy;

        private string _indentationNotice;
        private int _modificationCount;

        public static readonly string IndentationNoticeProperty = "IndentationNotice";
        public static readonly string ModificationCountProperty = "ModificationCount";

        protected abstract IncrementViewModel CreateIncrement(IdentificationIncrement increment);

        protected TabbedIncrementsViewModel(IdentificationProxy identificationProxy)
        {
            _identificationProxy = identificationProxy;

            Increments = new List<IncrementViewModel>();
            // Identifications without increment support leave ActiveChange false here and skip the
            // ModificationCount reset.
            if (!_identificationProxy.CurrentIdentification.SupportIncrement) return;

            ActiveChange = true;
            ModificationCount = 0;
        }

        protected List<IncrementViewModel> Increments { get; private set; }

        public bool ActiveChange { get; protected set; }

        public int SelectedIncrementId { get; set; }

        public string IndentationNotice
        {
            get { return _indentationNotice; }
            private set
            {
                ChangeProperty(IndentationNoticeProperty, value, ref _indentationNotice);
            }
        }

        public int ModificationCount
        {
            get { return _modificationCount; }
            protected set
            {
                ChangeProperty(ModificationCountProperty, value, ref _modificationCount);
            }
        }

        public override void Enter()
        {
            base.Enter();
            // Clearing first means each Enter rebuilds the list from the identification instead of
            // adding duplicates.
            Increments.Clear();

            foreach (var item in _identificationProxy.CurrentIdentification.GetAllIncrements().OrderBy(x => x.Id))
            {
                var increment = CreateIncrement(item);
                Increments.Add(increment);
            }

            SynchroniseActiveIncrements();

            RefreshSelectedIncrement();

            ActiveChange = true;
            ModificationCount = 0;
        }

        public override void PrepareToLeave()
        {
            base.PrepareToLeave();
            _identificationProxy.CurrentIdentification.ChangeAllValue(Increments.Cast<IIncrementField>());
        }


        /// <summary>
        /// Returns the Ids of active increments sorted by Order, so the order set by
        /// SynchroniseActiveIncrements decides the result.
        /// </summary>
        public List<int> GetActiveElements()
        {
            return Increments.Where(x => x.Active == true).OrderBy(x => x.Order).Select(x => x.Id).ToList();
        }

        /// <summary>
        /// Walks the active list from last to first, assigning Order values from Count-1 down to 0
        /// and adding one rule sentence for each adjacent pair. Example: active ids 3, 5, 7 give 7
        /// Order 2, 5 Order 1 and 3 Order 0. The notice has two sentences, first for 7 over 5, then
        /// for 5 over 3.
        /// </summary>
        protected void SynchroniseActiveIncrements()
        {
            string notice = string.Empty;
            List<int> activeIncrements = GetActiveElements();

            int order = activeIncrements.Count - 1;
            for (int i = activeIncrements.Count - 1; i > 0; i--)
            {
                IncrementViewModel lower = Increments.First(x => x.Id == activeIncrements[i - 1]);
                IncrementViewModel upper = Increments.First(x => x.Id == activeIncrements[i]);
                upper.Order = order--;
                notice += string.Format(OpticalResources.Get("IncrementRuleNotice"), upper.Name, lower.Name);
                notice += "  ";
            }

            // The loop never reaches the first element, so it gets the remaining order, which is 0
            // whenever any increment is active.
            if (activeIncrements.Count > 0)
            {
                var lower = Increments.First(x => x.Id == activeIncrements[0]);
                lower.Order = order;
            }

            // Each sentence is followed by two spaces, and trimming removes only the trailing
            // pair. With zero or one active increment the notice is empty.
            IndentationNotice = notice.TrimEnd(new[] { ' ' });
        }

        /// <summary>
        /// Selects the lowest-ordered active increment, or -1 when none is active.
        /// </summary>
        protected void RefreshSelectedIncrement()
        {
            var activeIndex = GetActiveElements();

            if (activeIndex.Count > 0)
            {
                SelectedIncrementId = activeIndex[0];
            }
            else
            {
                SelectedIncrementId = -1;
            }
        }
    }


    public abstract class TabbedIncrementsViewModel<TIncrement> : TabbedIncrementsViewModel
        where TIncrement : IncrementViewModel
    {
        protected abstract TIncrement CreateTypedIncrement(IdentificationIncrement increment);

        protected TabbedIncrementsViewModel(IdentificationProxy identificationProxy)
            : base(identificationProxy)
        {
        }

        /// <summary>
        /// Forwards the untyped factory to the typed one, so derived classes implement only
        /// CreateTypedIncrement.
        /// </summary>
        protected override IncrementViewModel CreateIncrement(IdentificationIncrement increment)
        {
            return CreateTypedIncrement(increment);
        }
    }
}
