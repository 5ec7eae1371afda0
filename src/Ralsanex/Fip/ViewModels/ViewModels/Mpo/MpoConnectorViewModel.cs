/*
 * Base view model for the MPO connector grid. It builds one FiberMeasureViewModel per model fiber
 * and rebuilds the set when the connector, its test config or its fiber set changes. Grid size
 * comes from the current fiber arrangement. A ConnectorObserver supplies the connector and
 * forwards its notifications. IsActive tracks whether a connector is present, and every rebuild
 * path returns early while it is false. UpdateCount is the redraw signal, and
 * IsWaitingFirstResults stays true until some fiber leaves the Uninitialized state.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Mvvm;
using System.ComponentModel;

namespace Ralsanex.Fip.ViewModels.ViewModels.Mpo
{
    public abstract class MpoConnectorViewModel : BaseViewModel
    {
        public const string PropertyRows = "Rows";
        public const string PropertyCols = "Cols";
        public const string PropertyUpdateCount = "UpdateCount";
        public const string PropertyFibers = "Fibers";
        public const string PropertyIsWaitingFirstResults = "IsWaitingFirstResults";
        public const string PropertyIsActive = "IsActive";

        private int _updateCount;
        private bool _isWaitingFirstResults;
        private bool _isVisible;
        /// <summary>
        /// Arrangement the current Fibers were built for. It is null before the first build and
        /// after Reset, which forces the next refresh to rebuild.
        /// </summary>
        private FiberArrangement? _currentArrangement;
        /// <summary>
        /// While true, RefreshArrangement rebuilds the fibers even if the arrangement is unchanged.
        /// RefreshConnector overwrites it and clears it after counting an update.
        /// </summary>
        private bool _forceUpdate;
        private readonly ConnectorObserver _connectorObserver;

        protected IMeasureInfo MeasureInfo { get; private set; }

        protected MpoConnectorViewModel(IMeasureInfo measureInfo)
        {
            MeasureInfo = measureInfo;
            _connectorObserver = new ConnectorObserver(MeasureInfo, ConnectorObserver.AnyMfValidator);

            Fibers = new Collection<FiberMeasureViewModel>();
            IsWaitingFirstResults = true;
            // IsActive must be set before CreateFibers, which does nothing while inactive.
            IsActive = _connectorObserver.Connector != null;
            if (_connectorObserver.Connector == null)
                _forceUpdate = true;
            CreateFibers();
            
            _connectorObserver.PropertyChanged += ConnectorObserverOnPropertyChanged;
        }

        public int Rows
        {
            get
            {
                // Both Rows and Cols are 0 until fibers have been built for an arrangement.
                if (_currentArrangement == null)
                    return 0;
                return _currentArrangement.Value.GetLinesCount();
            }
        }

        public int Cols
        {
            get
            {
                if (_currentArrangement == null)
                    return 0;
                return _currentArrangement.Value.GetFibersPerLine();
            }
        }

        public int UpdateCount
        {
            get { return _updateCount; }
            private set { ChangeProperty(PropertyUpdateCount, value, ref _updateCount); }
        }

        public bool IsWaitingFirstResults
        {
            get { return _isWaitingFirstResults; }
            private set { ChangeProperty(PropertyIsWaitingFirstResults, value, ref _isWaitingFirstResults); }
        }

        public bool IsActive
        {
            get { return _isVisible; }
            protected set { ChangeProperty(PropertyIsActive, value, ref _isVisible); }
        }

        public Collection<FiberMeasureViewModel> Fibers { get; private set; }

        /// <summary>
        /// Requires MeasureInfo.Connector and its TestConfig to be non-null, since both are
        /// dereferenced directly; IsLegacyMicrometric has the same requirement.
        /// </summary>
        protected ConnectorType Connector
        {
            get { return MeasureInfo.Connector.TestConfig.Connector; }
        }

        public bool IsLegacyMicrometric()
        {
            return MeasureInfo.Connector.TestConfig.IsLegacyMicrometric;
        }

        private void ConnectorObserverOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A connector change forces a full refresh. A single-fiber update only counts dirty
            // fibers, a config change rechecks the arrangement, and a fibers update rebuilds
            // everything.
            if (e.PropertyName == ConnectorObserver.PropertyConnector)
            {
                RefreshConnector(true);
            }
            else if (e.PropertyName == MeasureConnector.PropertyFiberUpdate)
            {
                RefreshDirtyFibers();
            }
            else if (e.PropertyName == MeasureConnector.PropertyTestConfig)
            {
                RefreshArrangement(true);
            }
            else if (e.PropertyName == MeasureConnector.PropertyFibersUpdate)
            {
                RefreshAllFibers();
            }
        }

        /// <summary>
        /// Overridable. RefreshConnector consults it both for the activity transition and before
        /// the final count bump.
        /// </summary>
        protected virtual bool ConnectorIsActive()
        {
            return _connectorObserver.Connector != null;
        }

        protected void RefreshConnector(bool forceUpdate)
        {
            // Trace: when a connector appears, IsActive becomes true, Reset clears without
            // counting, the null arrangement forces a rebuild, and the forced update adds one to
            // UpdateCount. When the connector disappears, Reset runs, RefreshArrangement returns
            // early and UpdateCount does not change.
            var active = ConnectorIsActive();
            var changingIsActive = active != IsActive;

            if (changingIsActive)
            {
                IsActive = active;
                Reset(false);
            }

            _forceUpdate = forceUpdate;
            // Without a transition, RefreshArrangement counts once and the forced bump below
            // counts again, so UpdateCount rises by two.
            RefreshArrangement(!changingIsActive);

            if (_forceUpdate && ConnectorIsActive())
            {
                UpdateCount++;
                _forceUpdate = false;
            }
        }

        /// <summary>
        /// Nulling the arrangement makes Rows, Cols and FirstValidIndex fall back to 0.
        /// </summary>
        protected void Reset(bool update)
        {
            ClearFibers();
            IsWaitingFirstResults = true;
            _currentArrangement = null;
            if (update)
                UpdateCount++;
        }

        private void ClearFibers()
        {
            Fibers.Clear();
            IsWaitingFirstResults = true;
        }

        public string[] GetFibersNames()
        {
            // Reads the model's fibers, not the Fibers collection, so the result does not depend
            // on IsActive.
            return MeasureInfo.Connector.Fibers.Select(x => x.Identifier).ToArray();
        }

        private void RefreshArrangement(bool update)
        {
            if (!IsActive)
                return;

            // Rebuilds when no arrangement is recorded, when the config's arrangement differs, or
            // when forced.
            if (_currentArrangement == null || _currentArrangement.Value != _connectorObserver.Connector.TestConfig.FiberArrangement || _forceUpdate)
            {
                ClearFibers();
                CreateFibers();
            }
            if (update)
                UpdateCount++;
        }

        private void RefreshAllFibers()
        {
            if (!IsActive)
                return;

            ClearFibers();
            CreateFibers();
            UpdateCount++;
        }

        private void CreateFibers()
        {
            if (!IsActive)
                return;

            // Recorded here so that Rows, Cols and FirstValidIndex describe the fibers just built.
            _currentArrangement = _connectorObserver.Connector.TestConfig.FiberArrangement;
            var initialResults = false;
            foreach (var fiber in _connectorObserver.Connector.Fibers)
            {
                Fibers.Add(new FiberMeasureViewModel(fiber));
                // Any fiber already past Uninitialized means results exist, so the view stops
                // waiting at once.
                if (fiber.State != FiberState.Uninitialized)
                    initialResults = true;
            }

            if (initialResults)
                IsWaitingFirstResults = false;
        }

        protected int FirstValidIndex
        {
            get
            {
                if (_currentArrangement == null)
                    return 0;
                // Subtracting 1 turns the arrangement's first valid fiber number into an index
                // into Fibers; number 1 gives index 0.
                return _currentArrangement.Value.GetFirstValidFiberNumber() - 1;
            }
        }

        private void RefreshDirtyFibers()
        {
            if (!IsActive)
                return;

            var atLeastOneDirty = false;
            foreach (var fiberMeasure in Fibers)
            {
                if (fiberMeasure.IsDirty)
                {
                    atLeastOneDirty = true;
                    // Only a dirty fiber can end the waiting state, and only if its state has left
                    // Uninitialized.
                    if (fiberMeasure.State != FiberState.Uninitialized)
                        IsWaitingFirstResults = false;
                }
                // Every flag is cleared so that the next notification counts only new changes.
                fiberMeasure.IsDirty = false;
            }

            if (atLeastOneDirty)
                UpdateCount++;
        }
    }
}
