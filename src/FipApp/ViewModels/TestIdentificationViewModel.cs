/*
 * Exposes the non-empty fields of the proxy's current identification as Value, ordered by Order
 * and without any field whose Id is 11. It tracks changes at two levels. When the proxy reports a
 * new CurrentIdentification, the handler moves to that object. When that object's update count
 * changes, the list is rebuilt and a Value change is raised. A change of CurrentTest also rebuilds
 * the list, and so does a SetOpenCommand call that switches between measuring and non-measuring
 * states.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FipApp.Commands;
using FipApp.States;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Tests;

namespace FipApp.ViewModels
{
    internal class TestIdentificationViewModel : TestInfoEntryViewModel<List<IdentificationField>>
    {
        private List<IdentificationField> _identification;
        private ApplicationState _applicationState;
        /// <summary>
        /// Records whether the last SetOpenCommand call was for Measure or MeasureResult. It starts
        /// false, so a first call in any other state skips the rebuild there.
        /// </summary>
        private bool _lastDisplayedIdentificationWasMeasure;
        private readonly IdentificationProxy _identificationProxy;
        private FipIdentification _currentIdentification;

        public override List<IdentificationField> Value => _identification;

        public TestIdentificationViewModel(IdentificationProxy identificationProxy) : base(Ralsanex.Fip.Resources.Properties.Fip.Resources.TitleIdentification)
        {
            _identificationProxy = identificationProxy;
            RefreshCurrentIdentification();
            _identificationProxy.PropertyChanged += IdentificationProxyOnPropertyChanged;
        }

        private void RefreshCurrentIdentification()
        {
            // If it is the same object, or both are null, there is nothing to rewire or rebuild.
            if (_currentIdentification == _identificationProxy.CurrentIdentification)
            {
                return;
            }
            if (_currentIdentification != null)
            {
                _currentIdentification.PropertyChanged -= IdentificationOnPropertyChanged;
            }
            _currentIdentification = _identificationProxy.CurrentIdentification;
            // The list is rebuilt before subscribing, so it matches the new object at once.
            RefreshIdentification();
            if (_currentIdentification != null)
            {
                _currentIdentification.PropertyChanged += IdentificationOnPropertyChanged;
            }
        }

        private void IdentificationProxyOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IdentificationProxy.PropertyCurrentIdentification)
            {
                RefreshCurrentIdentification();
            }
        }

        private void IdentificationOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the update count triggers a rebuild. Other property changes on the
            // identification are ignored.
            if (e.PropertyName == BaseIdentification.PropertyUpdateCount)
            {
                RefreshIdentification();
            }
        }

        private void RefreshIdentification()
        {
            // With no identification, Value becomes an empty list rather than null, and this path
            // raises no Value change.
            if (_currentIdentification == null)
            {
                _identification = new List<IdentificationField>();
                return;
            }
            _identification = FilterIdentification(_identificationProxy.CurrentIdentification);
            OnPropertyChanged(PropertyValue);
        }

        private List<IdentificationField> FilterIdentification(FipIdentification identification)
        {
            // Example: fields with (Order, Id) of (3, 11), (1, 5) and (2, 7) are sorted to Ids 5,
            // 7, 11. The Id 11 field is then dropped, which leaves the Id 5 field followed by the
            // Id 7 field.
            var orderedFields = identification.GetNonEmptyFields().OrderBy(x => x.Order).ToList();
            return orderedFields.Where(field => field.Id != 11).ToList();
        }

        public void SetOpenCommand(OpenModalPageCommand openCommand, FipTest currentTest, ApplicationState applicationState)
        {
            _applicationState = applicationState;
            base.SetOpenCommand(openCommand, currentTest);
            // Measure and MeasureResult count as measuring; every other state counts as not
            // measuring.
            var isMeasure = _applicationState == ApplicationState.Measure || _applicationState == ApplicationState.MeasureResult;
            // The rebuild happens only when the call flips between measuring and not measuring.
            // The base.SetOpenCommand call above has already rebuilt the list through
            // ChainCurrentTestProperties if the test changed.
            if (isMeasure == _lastDisplayedIdentificationWasMeasure)
            {
                return;
            }
            _lastDisplayedIdentificationWasMeasure = isMeasure;
            RefreshIdentification();
        }

        /// <summary>
        /// A new CurrentTest rebuilds the list from the proxy's identification. Nothing on the test
        /// itself is observed.
        /// </summary>
        protected override void ChainCurrentTestProperties()
        {
            RefreshIdentification();
        }

        protected override void UnchainCurrentTestProperties()
        {
        }
    }
}
