/*
 * Lets the user choose which identification fields make up an automatically built filename, and in
 * what order, by acting as a destination zone whose elements can be switched on, off and moved.
 * SetActive updates a field's inclusion and order, renumbers the other fields around it, then
 * refreshes the preview and raises the modification count. The Get methods expose the fields to
 * the zone as IZoneElementViewModel items and as lists of ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.ViewModels.Models;

namespace Ralsanex.Catalog.Fip.ViewModels.Identification
{
    public class AutonamingViewModel : TabbedAutonamingViewModel<AutonamingViewModel.MyAutonamingFilenameViewModel>, IDestinationZoneViewModel
    {
        public AutonamingViewModel(Autonaming autonaming, TestsSubject testsSubject, IdentificationProxy identificationProxy) : base(
            autonaming, testsSubject, identificationProxy)
        {
        }

        public override void Leave()
        {
            string filename = string.Empty;
            var separator = IdentificationProxy.NextIdentification.Separator;
            foreach (var filenameField in FilenameFields.OrderBy(x => x.Order))
                if (filenameField.IncludeInFilename)
                    filename += filenameField.Name + separator;

            if (!string.IsNullOrEmpty(separator) &&
                !string.IsNullOrEmpty(filename))
                filename = filename.Remove(filename.LastIndexOf(separator, StringComparison.InvariantCulture));

            base.Leave();
        }

        public string ZoneDescription => Ralsanex.Fip.Resources.Properties.Fip.FipResources.Get("AutonamingActiveZoneDescription");

        /// <summary>
        /// ActiveChange and Reorder are reset first so that each call reports only what it changed.
        /// First throws InvalidOperationException when no field has elementId.
        /// </summary>
        public override void SetActive(int elementId, bool active, int order)
        {
            ActiveChange = false;
            Reorder = false;

            var fileElement = FilenameFields.First(x => x.Id == elementId);
            // Cas spécial des tests uniques
            if (elementId == 11 && active)
                fileElement.IncludeInFilename = true;
            else
                fileElement.IncludeInFilename = active;

            ActiveChange = true;

            // A deactivated field keeps its order value; only activation moves fields.
            if (active)
            {
                // max is the last valid slot among active fields. A negative order means append at
                // the end, and the clamp to zero covers the case with no active fields, where max
                // is -1.
                int max = FilenameFields.Count(x => x.IsActive) - 1;

                if (order < 0)
                    order = max;
                else
                    order = Math.Min(order, max);

                order = Math.Max(order, 0);

                Reorder = true;

                fileElement.Order = order;

                // The other included fields are renumbered in their current order, skipping the
                // slot just given to the moved field. Example: A=0, B=1, C=2 with C moved to order
                // 0 gives C=0, A=1, B=2.
                int newOrder = 0;
                var fieldsList = FilenameFields.Where(field => field != fileElement && field.IncludeInFilename).OrderBy(x => x.Order);
                foreach (var field in fieldsList)
                {
                    if (newOrder == order)
                        newOrder++;

                    field.Order = newOrder++;
                }
            }

            RefreshFilenamePreview();
            ModificationCount++;
        }

        public List<IZoneElementViewModel> GetElements()
        {
            return FilenameFields.Cast<IZoneElementViewModel>().ToList();
        }

        public List<int> GetActiveElements()
        {
            // Sorted by Order so the zone shows active fields in filename order.
            return (from field in FilenameFields where field.IsActive orderby field.Order select field.Id).ToList();
        }

        public List<int> GetInactiveElements()
        {
            // Filters on IncludeInFilename rather than on IsActive, unlike GetActiveElements.
            return (from field in FilenameFields where !field.IncludeInFilename select field.Id).ToList();
        }


        protected override MyAutonamingFilenameViewModel CreateTypedAutonamingFilename(IdentificationField identification)
        {
            return new MyAutonamingFilenameViewModel(identification);
        }


        /// <summary>
        /// Exposes the base field members through IZoneElementViewModel by explicit implementation,
        /// so the zone sees Id, Name, CanClose and IsActive.
        /// </summary>
        public class MyAutonamingFilenameViewModel : AutonamingFilenameViewModel, IZoneElementViewModel
        {

            public MyAutonamingFilenameViewModel(IdentificationField originalField) : base(originalField)
            {
            }

            int IZoneElementViewModel.Id => Id;
            string IZoneElementViewModel.Name => Name;
            bool IZoneElementViewModel.CanClose => CanClose;
            bool IZoneElementViewModel.IsActive => IsActive;
        }
    }
}
