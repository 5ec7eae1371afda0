/*
 * Exposes the measure info's connector as Connector only when the validator accepts it, and
 * re-raises each property change of the accepted connector as this object's own notification. The
 * validator runs again whenever the measure info reports a connector or test-config change, so
 * Connector can move between a connector and null over time.
 */
namespace Ralsanex.Fip.ViewModels.Controllers
{
    using System;
    using System.ComponentModel;
    using Ralsanex.Fip.Extensions;
    using Ralsanex.Fip.Models.Measures;
    using Ralsanex.Mvvm;

    public class ConnectorObserver : NotifierObject
    {
        public static readonly string PropertyConnector = "Connector";

        private readonly IMeasureInfo _measureInfo;
        private readonly Func<MeasureConnector, MeasureConnector> _validator;
        private MeasureConnector _connector;

        /// <summary>
        /// The validator receives the measure info's connector and returns either that connector or
        /// null. The two static validators below can be passed here.
        /// </summary>
        public ConnectorObserver(IMeasureInfo measureInfo, Func<MeasureConnector, MeasureConnector> validator)
        {
            _measureInfo = measureInfo;
            _validator = validator;

            // The initial connector is resolved before subscribing, so Connector already holds a
            // value when the first change arrives.
            RefreshConnector();
            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        }

        public MeasureConnector Connector
        {
            get { return _connector; }
            private set { ChangeProperty(PropertyConnector, value, ref _connector); }
        }

        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MeasureInfoBase.PropertyConnector ||
                e.PropertyName == MeasureInfoBase.PropertyTestConfig)
            {
                RefreshConnector();
            }
        }

        private void RefreshConnector()
        {
            MeasureConnector connector = _validator(_measureInfo.Connector);
            // The same reference, including null to null, means there is nothing to rewire and
            // nothing to notify.
            if (connector == Connector)
            {
                return;
            }
            // The handler is detached from the old connector before it is replaced, so that
            // connector's later changes are no longer forwarded.
            if (Connector != null)
            {
                Connector.PropertyChanged -= ConnectorOnPropertyChanged;
            }
            Connector = connector;
            if (Connector != null)
            {
                Connector.PropertyChanged += ConnectorOnPropertyChanged;
            }
        }

        /// <summary>
        /// The property name is forwarded unchanged, so listeners see connector properties as if
        /// this observer raised them.
        /// </summary>
        private void ConnectorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Keeps the connector only when it has a test config whose connector type is
        /// three-capture. Otherwise it returns null, which leaves Connector empty.
        /// </summary>
        public static MeasureConnector ThreeCaptureValidator(MeasureConnector connector)
        {
            var testConfig = connector.TestConfig;
            if (testConfig == null)
            {
                return null;
            }
            if (!testConfig.Connector.IsThreeCapture())
            {
                connector = null;
            }
            return connector;
        }

        /// <summary>
        /// Uses the same rule as ThreeCaptureValidator, but keeps any MF connector type.
        /// </summary>
        public static MeasureConnector AnyMfValidator(MeasureConnector connector)
        {
            var testConfig = connector.TestConfig;
            if (testConfig == null)
            {
                return null;
            }
            if (!testConfig.Connector.IsMf())
            {
                connector = null;
            }
            return connector;
        }
    }
}
