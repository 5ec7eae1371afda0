/*
 * Turns a measurement's capture and analysis state into a progress message shown through the user
 * message handler. Changes to the measure info's CaptureState and to the connector observer's
 * InAnalysisFiberIndex rewrite ProgressText and IsVisible. The OnPropertyChanged override then
 * carries those two values into a single UserMessageDetail. That message exists only while
 * IsVisible and Activated are both true, and it is completed as soon as either turns false. When
 * the user answers Cancel to it, analysis is cancelled. Three-capture connectors get different
 * texts from other connectors.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Mvvm;
using System;
using System.ComponentModel;

namespace Ralsanex.Fip.ViewModels.ViewModels.Mpo
{
    public class AnalysisProgressViewModel : BaseViewModel
    {
        private readonly IMeasureInfo _measureInfo;
        private readonly IUserMessageHandler _userMessageHandler;
        private readonly CancelAnalysisCommand _cancelAnalysisCommand;
        public const string ProgressTextPropertyName = "ProgressText";
        public const string IsVisiblePropertyName = "IsVisible";
        public const string InAnalysisFiberIndexPropertyName = "InAnalysisFiberIndex";

        private readonly ConnectorObserver _connectorObserver;

        private bool _isVisible;
        private bool _activated;
        private string _progressText;
        private int _inAnalysisFiberIndex;

        private UserMessageDetail _progressDetail;

        public AnalysisProgressViewModel(IMeasureInfo measureInfo, IUserMessageHandler userMessageHandler, CancelAnalysisCommand cancelAnalysisCommand)
        {
            _measureInfo = measureInfo;
            _userMessageHandler = userMessageHandler;
            _cancelAnalysisCommand = cancelAnalysisCommand;

            _connectorObserver = new ConnectorObserver(measureInfo, ConnectorObserver.ThreeCaptureValidator);
            _connectorObserver.PropertyChanged += ConnectorObserverOnPropertyChanged;

            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
            
            // Sets IsVisible and ProgressText from the current capture state so they are right
            // before any change event arrives. Activated is still false here, so no message is
            // opened yet.
            UpdateProgressText();
        }

        /// <summary>
        /// When true, the analysis text is formatted with an empty string instead of the fiber
        /// number. Only UpdateAnalysisProgressText reads it, so changing it does not refresh text
        /// that is already shown.
        /// </summary>
        public bool DoNotIncludeFiberNumberIntoProgressText { get; set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            private set { ChangeProperty(IsVisiblePropertyName, value, ref _isVisible); }
        }

        public String ProgressText
        {
            get { return _progressText; }
            private set { ChangeProperty(ProgressTextPropertyName, value, ref _progressText); }
        }

        public int InAnalysisFiberIndex
        {
            get { return _inAnalysisFiberIndex; }
            private set { ChangeProperty(InAnalysisFiberIndexPropertyName, value, ref _inAnalysisFiberIndex); }
        }

        public bool Activated
        {
            get { return _activated; }
            // Writing the same value returns early, which avoids repeating SetMessage or
            // CompleteMessage calls. Any real change reruns UpdateProgress, which opens or
            // completes the message.
            set
            {
                if (_activated == value)
                    return;

                _activated = value;
                UpdateProgress();
            }
        }

        private void ConnectorObserverOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires whenever the connector reports a new fiber index, whatever the capture state.
            // It replaces any text set by UpdateProgressText.
            if ( e.PropertyName == MeasureConnector.PropertyInAnalysisFiberIndex )
            {
                InAnalysisFiberIndex = _connectorObserver.Connector.InAnalysisFiberIndex;
                UpdateAnalysisProgressText(InAnalysisFiberIndex);
            }
        }

        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MeasureInfoBase.PropertyCaptureState)
                UpdateProgressText();
        }

        private void UpdateAnalysisProgressText( int fiberIndex )
        {
            // Indexes of zero or below count as no known fiber. For example, 3 formats
            // AnalysingFiberProgress with 3, while 0 formats it with an empty string, which gives
            // the same text as the generic three-capture analysis text.
            if (fiberIndex <= 0 || DoNotIncludeFiberNumberIntoProgressText)
                ProgressText = string.Format(Resources.Properties.Fip.Resources.AnalysingFiberProgress, string.Empty);
            else
                ProgressText = string.Format(Resources.Properties.Fip.Resources.AnalysingFiberProgress, fiberIndex);
        }

        private void UpdateProgressText()
        {
            // When TestConfig is null, mpo is false and the texts for other connectors are used.
            var testConfig = _measureInfo.Connector.TestConfig;
            var mpo = testConfig != null && testConfig.Connector.IsThreeCapture();
            // During Capture, text is shown only once CapturesCompleted is true. Earlier in the
            // capture, the else branch hides the progress.
            if (_measureInfo.CaptureState == CaptureState.Capture && _measureInfo.CaptureParameters.CapturesCompleted)
            {
                IsVisible = true;
                ProgressText = mpo ? Resources.Properties.Fip.Resources.MpoProcessingCaptures : Resources.Properties.Fip.Resources.CaptureInProgress;
            }
            else if( _measureInfo.CaptureState == CaptureState.Analysis )
            {
                IsVisible = true;
                ProgressText = mpo ? String.Format(Resources.Properties.Fip.Resources.AnalysingFiberProgress, string.Empty) : Resources.Properties.Fip.Resources.AnalysisInProgress;
            }
            else
            {
                // Hiding goes through the IsVisible setter, so OnPropertyChanged runs
                // UpdateProgress and completes any open message.
                IsVisible = false;
                ProgressText = string.Empty;
            }
        }

        /// <summary>
        /// Bridges this object's own notifications to the user message. An IsVisible change opens
        /// or closes the message, and a ProgressText change updates the text of a message that is
        /// already open.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == IsVisiblePropertyName)
                UpdateProgress();
            else if (propertyName == ProgressTextPropertyName && _progressDetail != null)
                _progressDetail.Message = ProgressText;
        }

        private void UpdateProgress()
        {
            // A message is opened only once per visible and activated period. When either flag is
            // false, any open message is completed.
            if (IsVisible && Activated)
            {
                if (_progressDetail == null)
                {
                    _progressDetail = UserMessageDetail.CreateMessage(UserMessageType.MpoProgress, ProgressText);
                    // Only a Cancel answer acts. Setting IsVisible to false first completes the
                    // message and clears _progressDetail through UpdateProgress; only then is the
                    // cancel command executed, with a null parameter.
                    _userMessageHandler.SetMessage(_progressDetail, answer =>
                                                                        {
                                                                            if (answer != MessageType.Cancel)
                                                                                return;
                                                                           
                                                                            IsVisible = false;
                                                                            _cancelAnalysisCommand.Execute(null);
                                                                        });
                }
                else
                    _progressDetail.Message = ProgressText;
            }
            else
            {
                if (_progressDetail != null)
                {
                    _userMessageHandler.CompleteMessage(_progressDetail);
                    // Clearing the reference makes the next visible and activated period create a
                    // new message instead of reusing the completed one.
                    _progressDetail = null;
                }
            }
        }
    }
}
