/*
 * Builds the description of a dialog or progress popup that is shown to the user.
 * CreateMessageWithTitle switches on a UserMessageType and hands it to one of the private
 * builders, which are progress, defined progress, OK only, yes/no, yes/no/cancel and OK/cancel.
 * Each builder fixes the allowed answers, the answer taken on dismissal, the severity and the
 * texts. Some cases then overwrite Title. Completed, Progress and Message are written through the
 * base class's ChangeProperty, keyed by the matching Property* name constants. Complete stores
 * Answer before it sets Completed, so the answer is already in place when Completed changes.
 */
using System;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.UserMessages
{
    using Fip = Ralsanex.Fip.Resources.Properties.Fip;
    using Optical = Ralsanex.Fip.Resources.Properties.Optical;

    public class UserMessageDetail : NotifierObject
    {
        /// <summary>
        /// Name keys passed to ChangeProperty by the Completed, Progress and Message setters; they
        /// must match the property names they describe.
        /// </summary>
        public static readonly string PropertyCompleted = "Completed";
        public static readonly string PropertyProgress = "Progress";
        public static readonly string PropertyMessage = "Message";

        private bool _completed;
        private int _progress;
        private string _message;

        /// <summary>
        /// Only the GetProgressDetail overloads set this, directly or through
        /// GetDefinedProgressDetail; every other builder leaves it false.
        /// </summary>
        public bool IsProgress { get; private set; }
        /// <summary>
        /// True only for SharingFilesConversion and FipFirmwareUpdateProgressUsb, the types routed
        /// to GetDefinedProgressDetail; other progress details leave it false.
        /// </summary>
        public bool IsProgressDefined { get; private set; }
        /// <summary>
        /// Set only by the three-argument GetProgressDetail, which CreateMessageWithTitle calls
        /// with true for FipConnectionInProgress and MpAnalysisInProgress.
        /// </summary>
        public bool CanCancel { get; private set; }
        /// <summary>
        /// For progress details this holds the displayed text, not Message. Several
        /// CreateMessageWithTitle cases replace it after the builder returns.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Filled only by the subtitle-taking OK-only and yes/no overloads and by
        /// GetOkCancelDetail; otherwise it stays null.
        /// </summary>
        public string Subtitle { get; private set; }

        public string[] UserChoices { get; set; }
        /// <summary>
        /// Plain progress details from the two-argument GetProgressDetail leave this and
        /// DismissAnswer at the default MessageType value.
        /// </summary>
        public MessageType PossibleAnswers { get; private set; }
        /// <summary>
        /// Answer assumed when the popup is closed without a choice: Ok for OK-only, No for yes/no,
        /// Cancel for yes/no/cancel, OK/cancel and cancellable progress.
        /// </summary>
        public MessageType DismissAnswer { get; set; }
        /// <summary>
        /// Progress details never set a severity, so it keeps its default value.
        /// </summary>
        public MessageSeverity Severity { get; private set; }

        /// <summary>
        /// Written only by Complete, together with Completed.
        /// </summary>
        public MessageType Answer { get; private set; }
        public string Choice { get; set; }
        /// <summary>
        /// Fixed by the constructor; every builder passes through the type it was asked for.
        /// </summary>
        public UserMessageType UserMessageType { get; private set; }

        /// <summary>
        /// Records only the type; the static builders fill in answers, severity and texts
        /// afterwards through object initializers or property sets.
        /// </summary>
        public UserMessageDetail( UserMessageType messageType )
            : base()
        {
            UserMessageType = messageType;
        }

        /// <summary>
        /// The setter is private, so Complete is the only way to mark a detail finished, and it
        /// always records an Answer first.
        /// </summary>
        public bool Completed
        {
            get
            {
                return _completed;
            }
            private set
            {
                ChangeProperty( PropertyCompleted, value, ref _completed );
            }
        }

        /// <summary>
        /// No range is checked here; any int is stored as given through ChangeProperty.
        /// </summary>
        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                ChangeProperty( PropertyProgress, value, ref _progress );
            }
        }

        /// <summary>
        /// Object initializers in the builders also pass through this setter, so the initial text
        /// is stored via ChangeProperty as well.
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                ChangeProperty( PropertyMessage, value, ref _message );
            }
        }

        /// <summary>
        /// Answer is assigned before Completed so that code reacting to the Completed change reads
        /// the final answer rather than a stale one.
        /// </summary>
        public void Complete( MessageType answer )
        {
            Answer = answer;
            Completed = true;
        }

        /// <summary>
        /// Same as CreateMessageWithTitle called with an empty title argument.
        /// </summary>
        public static UserMessageDetail CreateMessage( UserMessageType messageType )
        {
            return CreateMessageWithTitle( messageType, string.Empty );
        }

        /// <summary>
        /// Message is overwritten after the factory runs, replacing any resource text the type set.
        /// This is how Error, Information, Warning and other empty-message types get their text.
        /// For progress types the shown text stays in Title.
        /// </summary>
        public static UserMessageDetail CreateMessage( UserMessageType messageType, string message )
        {
            var messageDetail = CreateMessageWithTitle( messageType, string.Empty );
            messageDetail.Message = message;
            return messageDetail;
        }

        /// <summary>
        /// Maps every supported UserMessageType to a configured detail. Any type without a case
        /// reaches the default branch and throws ArgumentOutOfRangeException, so adding an enum
        /// member requires adding a case here.
        /// </summary>
        public static UserMessageDetail CreateMessageWithTitle( UserMessageType messageType, string defaultTitle )
        {
            switch ( messageType )
            {
                // Indeterminate progress group: the resource text becomes the Title, and no
                // answers or severity are set.
                case UserMessageType.FipFirmwareUpdateProgressWiFi:
                    return GetProgressDetail( messageType, Fip.Resources.FirmwareUpdateInProgress );
                case UserMessageType.FileMigrationInProgress:
                    return GetProgressDetail( messageType, Fip.Resources.FileMigrationInProgress );
                case UserMessageType.MeasureSaveInProgress:
                    return GetProgressDetail( messageType, Fip.Resources.SaveInProgress );
                case UserMessageType.MeasureLoadInProgress:
                    return GetProgressDetail( messageType, Fip.Resources.OpenFileInProgress );
                case UserMessageType.Cancelling:
                    return GetProgressDetail( messageType, Fip.Resources.Cancelling );
                case UserMessageType.DumpFileCreation:
                    return GetProgressDetail( messageType, Fip.Resources.SaveInProgress );
                case UserMessageType.FipConnectionInProgress:
                    // These two use the cancellable overload, so PossibleAnswers and DismissAnswer
                    // become Cancel and CanCancel is true; MpAnalysisInProgress has an empty
                    // title.
                    return GetProgressDetail( messageType, Fip.Resources.ProbeConnectionTitle, true );
                case UserMessageType.MpAnalysisInProgress:
                    return GetProgressDetail( messageType, string.Empty, true );
                case UserMessageType.SimpleProgress:
                    // The title here is a literal of three spaces, not an empty string.
                    return GetProgressDetail( messageType, "   " );
                case UserMessageType.ReportGenerationInProgress:
                    return GetProgressDetail( messageType, Fip.Resources.ReportInProgress );
                case UserMessageType.NullingInProgress:
                    // string.Format fills the resource's placeholders with Environment.NewLine,
                    // splitting the text over lines; the same pattern is used for the nulling and
                    // power meter messages below.
                    return GetProgressDetail( messageType, string.Format( Fip.Resources.NullinInProg, Environment.NewLine ) );
                case UserMessageType.SharingFilesConversion:
                    // Defined progress: IsProgressDefined is true in addition to IsProgress.
                    return GetDefinedProgressDetail( messageType, Fip.Resources.ConvertingWaitMessage );
                case UserMessageType.FipFirmwareUpdateProgressUsb:
                    return GetDefinedProgressDetail( messageType, Fip.Resources.FirmwareUpdateInProgress );

                case UserMessageType.NullingProcedure:
                    // Yes/no warning; closing the popup counts as No.
                    return GetYesNoDetail( messageType, string.Format( Fip.Resources.NullProc, Environment.NewLine ), MessageSeverity.Warning );
                case UserMessageType.NullingLightDetected:
                    // OK-only errors whose text comes from a resource formatted with
                    // Environment.NewLine.
                    return GetOkOnlyDetail( messageType, string.Format( Fip.Resources.OpmLightDetected, Environment.NewLine ), MessageSeverity.Error );
                case UserMessageType.OpmError:
                    return GetOkOnlyDetail( messageType, string.Format( Fip.Resources.PowerMeterAsyncError, Environment.NewLine ), MessageSeverity.Error );
                case UserMessageType.OpmModuleChanged:
                    return GetOkOnlyDetail( messageType, string.Format( Fip.Resources.PowerMeterModuleChangedError, Environment.NewLine ), MessageSeverity.Error );
                case UserMessageType.OpmNotPresent:
                    return GetOkOnlyDetail( messageType, string.Format( Fip.Resources.PowerMeterModuleNotPresentError, Environment.NewLine ), MessageSeverity.Error );
                case UserMessageType.OpmInitError:
                    return GetOkOnlyDetail( messageType, string.Format( Fip.Resources.PowerMeterInitializationError, Environment.NewLine ), MessageSeverity.Error );
                case UserMessageType.MustAcceptEula:
                    return GetOkOnlyDetail( messageType, Fip.Resources.MustAcceptEULA, MessageSeverity.Error );

                case UserMessageType.FipFirmwareUpdateMinor:
                    // Both firmware update prompts are OK/Cancel warnings with a subtitle and body
                    // text; dismissing them yields Cancel.
                    return GetOkCancelDetail( messageType,
                        Fip.Resources.FirmwareUpdateRecommendedMessageSubtitle,
                        Fip.Resources.FirmwareUpdateRecommendedMessageText, MessageSeverity.Warning );
                case UserMessageType.FipFirmwareUpdateMajor:

                    return GetOkCancelDetail( messageType,
                        Fip.Resources.FirmwareUpdateRequiredMessageSubtitle,
                        Fip.Resources.FirmwareUpdateRequiredMessageText,
                        MessageSeverity.Warning );

                case UserMessageType.FipFirmwareUpdateFailed:
                    return GetOkOnlyDetail( messageType, Fip.Resources.ProbeFirmwareUpdateFailed, MessageSeverity.Error );
                case UserMessageType.FipFirmwareCompleteReconnectNeeded:
                    // With the four-argument OK-only overload the first text becomes Subtitle and
                    // the second becomes Message.
                    return GetOkOnlyDetail( messageType, Fip.Resources.FirmwareUpdateTitle, Fip.Resources.FirmwareReconnectWiFiProbe, MessageSeverity.Information );

                //standard probe messages
                case UserMessageType.FipCriticalError:
                    return GetOkOnlyDetail( messageType, Fip.Resources.ProbeInternalError, MessageSeverity.Error );
                case UserMessageType.FipAlreadyInUse:
                    // ProbeUsedByAnotherApp is the subtitle and the solution text is the message.
                    return GetOkOnlyDetail( messageType, Fip.Resources.ProbeUsedByAnotherApp, Fip.Resources.ProbeUsedByAnotherAppSolution, MessageSeverity.Error );
                case UserMessageType.FipConnectError:
                    return GetOkOnlyDetail( messageType, Fip.Resources.ProbeConnectError, MessageSeverity.Error );
                case UserMessageType.FipConnectionLost:
                    return GetOkOnlyDetail( messageType, Fip.Resources.ConnectionLostMessage, MessageSeverity.Error );
                case UserMessageType.FipTemperatureTooHigh:
                    return GetOkOnlyDetail( messageType, Fip.Resources.ProbeTemperatureTooHighError, MessageSeverity.Error );
                case UserMessageType.FipProtectionViolation:
                    return GetOkOnlyDetail( messageType, Fip.Resources.ProbeProtectionViolationError, MessageSeverity.Error );
                case UserMessageType.AutonomousProbe:
                    // C# switch sections share one scope, so m is declared once here and reused by
                    // later cases; each of those cases assigns it before use.
                    var m = Fip.Resources.AutonomousProbe;
                    return GetOkOnlyDetail( messageType, m, MessageSeverity.Information );

                //cmax2 software messages
                case UserMessageType.SoftwareUpdateMinor:
                    // The ConnectorMax2 resource is substituted into the update text, which
                    // becomes the message under the recommended-update subtitle.
                    m = string.Format( Fip.Resources.SoftwareUpdateRecommendedMessageText, Fip.Resources.ConnectorMax2 );
                    return GetOkOnlyDetail( messageType, Fip.Resources.SoftwareUpdateRecommendedMessageSubtitle, m, MessageSeverity.Warning );
                case UserMessageType.SoftwareUpdateMajor:
                    // A major software update is reported as an error under ProbeErrorTitle, with
                    // the incompatibility text formatted around ConnectorMax2.
                    m = string.Format( Fip.Resources.ProbeHardwareIncompatibleError, Fip.Resources.ConnectorMax2 );
                    return GetOkOnlyDetail( messageType, Fip.Resources.ProbeErrorTitle, m, MessageSeverity.Error );

                case UserMessageType.IdentificationInvalidCharacters:
                    // The resource is formatted with a literal list of the characters rejected in
                    // identifiers.
                    return GetOkOnlyDetail( messageType, string.Format( Optical.Resources.InvalidCharacters, "? : \\ / * \" < > |" ), MessageSeverity.Error );
                case UserMessageType.IdentificationCustomIdentifierExists:
                    return GetOkOnlyDetail( messageType, Optical.Resources.NameAlreadyExists, MessageSeverity.Error );
                case UserMessageType.IncrementInvalidStartStopRange:
                // Both range types start with an empty message; CreateMessage with a message
                // argument is the overload that supplies the text.
                case UserMessageType.IncrementValueOutOfRange:
                    return GetOkOnlyDetail( messageType, string.Empty, MessageSeverity.Error );

                // custom messages:
                case UserMessageType.FileImportSuccess:
                    // The same resource serves as both Subtitle and Title here, with an empty
                    // Message.
                    var toReturn = GetOkOnlyDetail( messageType, Fip.Resources.FileImportSuccess, string.Empty, MessageSeverity.Information );
                    toReturn.Title = Fip.Resources.FileImportSuccess;
                    return toReturn;

                case UserMessageType.FileImportError:
                    return GetOkOnlyDetail( messageType, Fip.Resources.FilesImportError, string.Empty, MessageSeverity.Error );

                case UserMessageType.OptionsActivated:
                    // The text goes into Message with an empty Subtitle, and a dedicated popup
                    // title is set afterwards.
                    var options = GetOkOnlyDetail( messageType, string.Empty, Fip.Resources.OptionsActivated, MessageSeverity.Information );
                    options.Title = Fip.Resources.OptionsActivationPopupTitle;
                    return options;

                case UserMessageType.FipKeyImportSucessfully:
                    // Same shape as OptionsActivated: empty subtitle, resource message, and Title
                    // replaced after the build.
                    var resultMessage = GetOkOnlyDetail( messageType, string.Empty, Fip.Resources.ImportFipKey_SuccessMessage, MessageSeverity.Information );
                    resultMessage.Title = Fip.Resources.ImportFipKey_PopupTitle;
                    return resultMessage;

                case UserMessageType.FipKeyImportFail:
                    var resultMessagef = GetOkOnlyDetail( messageType, string.Empty, Fip.Resources.FipKeyImport_FailMessage, MessageSeverity.Information );
                    resultMessagef.Title = Fip.Resources.FipKeyImport_FailMessageTitle;
                    return resultMessagef;
                case UserMessageType.SelectFileSharingFormat:
                    // OK-only, yet with Question severity; the prompt text appears in both Message
                    // and Title.
                    var ret = GetOkOnlyDetail( messageType, Fip.Resources.General_SelectFileFormat, MessageSeverity.Question );
                    ret.Title = Fip.Resources.General_SelectFileFormat;
                    return ret;
                case UserMessageType.AskDeleteMultipleFiles:
                    // OK/Cancel where the question is the Subtitle and also the Title, while
                    // Message is an empty string.
                    var retAskDeleteMultipleFiles = GetOkCancelDetail( messageType, Fip.Resources.General_Question_DeleteTheSelectedFiles, "", MessageSeverity.Warning );
                    retAskDeleteMultipleFiles.Title = Fip.Resources.General_Question_DeleteTheSelectedFiles;
                    return retAskDeleteMultipleFiles;
                case UserMessageType.CorruptedFileDetected:
                    // Title-style resource as Subtitle and the generic description as Message.
                    return GetOkOnlyDetail( messageType, Fip.Resources.CorruptedFileTitleMessage,
                        Fip.Resources.CorruptedFileGenericMessage, MessageSeverity.Error );

                case UserMessageType.ChineseBitProtection:
                    return GetOkOnlyDetail( messageType, Fip.Resources.ChinaLockMessage, MessageSeverity.Error );

                case UserMessageType.CriticalBatteryLevel:
                    // Battery warning: FIPBatteryTitle as Subtitle, critical-level text as
                    // Message.
                    return GetOkOnlyDetail( messageType, Fip.Resources.FIPBatteryTitle, Fip.Resources.FIPBatteryCriticalLevel, MessageSeverity.Warning );

                case UserMessageType.AnalysisIncomplete:
                    return GetOkOnlyDetail( messageType, Fip.Resources.ProbeAnalysisConnectErrorTitle, Fip.Resources.ProbeAnalysisConnectError, MessageSeverity.Error );

                case UserMessageType.AnalysisError:
                    return GetOkOnlyDetail( messageType, Fip.Resources.AnalysisErrorTitle, Fip.Resources.AnalysisFailedErrorMessage, MessageSeverity.Error );

                case UserMessageType.SourceOn:
                    // Named arguments with no subtitle select the three-argument OK-only overload.
                    return GetOkOnlyDetail( messageType: messageType, message: Fip.Resources.SourceOnErrorMessage, severity: MessageSeverity.Error );
                case UserMessageType.SourceOff:
                    return GetOkOnlyDetail( messageType: messageType, message: Fip.Resources.SourceOffErrorMessage, severity: MessageSeverity.Error );

                case UserMessageType.RestoreToFactorySettingsConfirmation:
                    // Supplying subtitle selects the four-argument yes/no overload.
                    return GetYesNoDetail( messageType: messageType,
                            subtitle: Fip.Resources.RestoreToDefaultSettingsQuestion,
                            message: Fip.Resources.RestoreToFactorySettingsConfirmation,
                            severity: MessageSeverity.Question );


                //Cmax2 Basic message
                case UserMessageType.ProbeNotMfReady:
                    // Hard-coded English literal rather than a resource string.
                    m = "Cmax2 Basic is only intended for MF Ready FIP.";
                    return GetOkOnlyDetail( messageType, m, MessageSeverity.Information );

                case UserMessageType.AskTestFlowOverwriteMessage:
                    // Yes/no question; closing the popup answers No.
                    return GetYesNoDetail( messageType: messageType,
                            message: Fip.Resources.AskFileOverwriteMessage,
                            severity: MessageSeverity.Question );

                case UserMessageType.TestFlowTestAgain:
                    return GetYesNoDetail( messageType: messageType,
                            message: Fip.Resources.TestFlowTestAgain,
                            severity: MessageSeverity.Question );

                case UserMessageType.AskTestOverwriteMessage:
                    // Unlike yes/no, dismissing a yes/no/cancel prompt yields Cancel, so callers
                    // can tell a closed popup apart from an explicit No.
                    return GetYesNoCancelDetail( messageType: messageType,
                            message: Fip.Resources.AskFileOverwriteMessage, severity: MessageSeverity.Question );
                case UserMessageType.AskToSaveDirtyFile:
                    return GetYesNoCancelDetail( messageType: messageType,
                            message: Fip.Resources.AskToSaveDirtyFile,
                            severity: MessageSeverity.Question );

                case UserMessageType.AskSwapValue:
                    return GetYesNoDetail( messageType: messageType,
                            message: Fip.Resources.PMAbsolutePowerMinMaxSwap,
                            severity: MessageSeverity.Question );

                case UserMessageType.AskApplyToAllWavelength:
                    return GetYesNoDetail( messageType: messageType,
                            message: Fip.Resources.PMApplyToAllDescription,
                            severity: MessageSeverity.Question );

                case UserMessageType.MpoCaptureError:
                    return GetOkOnlyDetail( messageType: messageType,
                                message: Fip.Resources.MpoCaptureErrorTitle,
                                severity: MessageSeverity.Error );

                case UserMessageType.MpoDetectionError:
                    // Yes/no with an explicitly empty subtitle.
                    return GetYesNoDetail( messageType: messageType,
                            subtitle: "",
                            message: Fip.Resources.MpoDetectionError,
                            severity: MessageSeverity.Question );

                case UserMessageType.InvalidFilename:
                    return GetOkOnlyDetail( messageType: messageType,
                                message: Fip.Resources.InvalidFilename,
                                severity: MessageSeverity.Error );

                case UserMessageType.InvalidFile:
                    return GetOkOnlyDetail( messageType: messageType,
                                message: Fip.Resources.OpmFileNotSupported,
                                severity: MessageSeverity.Error );

                case UserMessageType.AskRegenerateReport:
                    // Shares the AskFileOverwriteMessage text with the two test overwrite prompts
                    // above.
                    return GetYesNoDetail( messageType: messageType,
                                message: Fip.Resources.AskFileOverwriteMessage,
                                severity: MessageSeverity.Question );

                case UserMessageType.TestFlowStoppedResponding:
                    return GetOkOnlyDetail( messageType: messageType,
                                message: Fip.Resources.TestFlowStoppedResponding,
                                severity: MessageSeverity.Error );

                case UserMessageType.DeleteTestConfigQuestion:
                    return GetYesNoDetail( messageType: messageType,
                                message: Fip.Resources.DeleteTestConfigConfirm,
                                severity: MessageSeverity.Question );

                case UserMessageType.ExportTestConfigError:
                    // Empty message; the text is meant to come from CreateMessage with a message
                    // argument. The same applies to Error, Information and Warning below.
                    return GetOkOnlyDetail( messageType: messageType,
                            message: string.Empty,
                            severity: MessageSeverity.Error );

                case UserMessageType.ImportTestConfigEmptyFileError:
                    // Import test config failures are OK-only; the name warning uses Warning
                    // severity and the others use Error.
                    return GetOkOnlyDetail( messageType: messageType,
                            message: Fip.Resources.ExportInvalidSetupFile,
                            severity: MessageSeverity.Error );

                case UserMessageType.ImportTestConfigNameWarning:
                    return GetOkOnlyDetail( messageType: messageType,
                            message: Fip.Resources.ExportRenameMessage,
                            severity: MessageSeverity.Warning );

                case UserMessageType.ImportTestConfigInvalidFileError:
                    return GetOkOnlyDetail( messageType: messageType,
                            message: Fip.Resources.UnknownFileTypeExceptionFilenameMessage,
                            severity: MessageSeverity.Error );

                case UserMessageType.ImportTestConfigKeyError:
                    return GetOkOnlyDetail( messageType: messageType,
                                message: Fip.Resources.ExportFactoryConfigMessage,
                                severity: MessageSeverity.Error );

                case UserMessageType.ImportTestConfigKeyQuestion:
                    // The key question is a yes/no prompt, so closing it means No.
                    return GetYesNoDetail( messageType: messageType,
                                message: Fip.Resources.ExportAskOverwriteMessage,
                                severity: MessageSeverity.Question );

                case UserMessageType.ImportMfTestConfigError:
                    return GetOkOnlyDetail( messageType: messageType,
                                message: Fip.Resources.CannotImportTestConfig_MFNotSupported,
                                severity: MessageSeverity.Error );

                case UserMessageType.Error:
                    return GetOkOnlyDetail( messageType: messageType,
                                message: string.Empty,
                                severity: MessageSeverity.Error );

                case UserMessageType.Information:
                    return GetOkOnlyDetail( messageType: messageType,
                                message: string.Empty,
                                severity: MessageSeverity.Information );

                case UserMessageType.Warning:
                    return GetOkOnlyDetail( messageType: messageType,
                                message: string.Empty,
                                severity: MessageSeverity.Warning );

                case UserMessageType.HelpError:
                    // The help messages use the subtitle overload with an empty subtitle.
                    return GetOkOnlyDetail( messageType: messageType,
                            subtitle: string.Empty,
                            message: Fip.Resources.HelpFileName,
                            severity: MessageSeverity.Error );

                case UserMessageType.NoHelpFound:
                    return GetOkOnlyDetail( messageType: messageType,
                            subtitle: string.Empty,
                            message: Fip.Resources.NoHelpFound,
                            severity: MessageSeverity.Error );

                default:
                    // The single-string ArgumentOutOfRangeException constructor treats its
                    // argument as the parameter name, so the type appears there.
                    throw new ArgumentOutOfRangeException( "messageType: " + messageType );

            }

        }

        /// <summary>
        /// Base progress builder: the text goes to Title and IsProgress is true, while answers,
        /// severity and CanCancel keep their defaults.
        /// </summary>
        private static UserMessageDetail GetProgressDetail( UserMessageType messageType, string message )
        {
            return new UserMessageDetail( messageType )
            {
                IsProgress = true,
                Title = message
            };
        }

        /// <summary>
        /// Sets CanCancel from the argument but always makes Cancel the only and the dismiss
        /// answer, even when canCancel is false.
        /// </summary>
        private static UserMessageDetail GetProgressDetail( UserMessageType messageType, string message, bool canCancel )
        {
            var userMsg = GetProgressDetail( messageType, message );
            userMsg.CanCancel = canCancel;
            userMsg.DismissAnswer = MessageType.Cancel;
            userMsg.PossibleAnswers = MessageType.Cancel;
            return userMsg;
        }

        /// <summary>
        /// Adds IsProgressDefined on top of a plain progress detail; it is not cancellable.
        /// </summary>
        private static UserMessageDetail GetDefinedProgressDetail( UserMessageType messageType, string message )
        {
            var messageDetail =  GetProgressDetail( messageType, message );
            messageDetail.IsProgressDefined = true;
            return messageDetail;
        }

        /// <summary>
        /// Base OK-only builder: Ok is both the sole answer and the dismiss answer, and there is no
        /// subtitle.
        /// </summary>
        private static UserMessageDetail GetOkOnlyDetail( UserMessageType messageType, string message, MessageSeverity severity )
        {
            return new UserMessageDetail( messageType ) {
                Message = message,
                PossibleAnswers = MessageType.Ok,
                DismissAnswer = MessageType.Ok,
                Severity = severity
            };
        }

        /// <summary>
        /// Builds the three-argument OK-only detail, then adds the subtitle.
        /// </summary>
        private static UserMessageDetail GetOkOnlyDetail( UserMessageType messageType, string subtitle, string message, MessageSeverity severity )
        {
            var detail = GetOkOnlyDetail( messageType, message, severity );
            detail.Subtitle = subtitle;
            return detail;
        }

        /// <summary>
        /// Yes/no answers with No as the dismiss answer.
        /// </summary>
        private static UserMessageDetail GetYesNoDetail( UserMessageType messageType, string message, MessageSeverity severity )
        {
            return new UserMessageDetail( messageType )
            {
                Message = message,
                PossibleAnswers = MessageType.YesNo,
                DismissAnswer = MessageType.No,
                Severity = severity
            };
        }

        /// <summary>
        /// Builds the three-argument yes/no detail, then adds the subtitle.
        /// </summary>
        private static UserMessageDetail GetYesNoDetail( UserMessageType messageType, string subtitle, string message, MessageSeverity severity )
        {
            var detail = GetYesNoDetail( messageType, message, severity );
            detail.Subtitle = subtitle;
            return detail;
        }

        /// <summary>
        /// Yes/no/cancel answers with Cancel as the dismiss answer; there is no subtitle overload.
        /// </summary>
        private static UserMessageDetail GetYesNoCancelDetail( UserMessageType messageType, string message, MessageSeverity severity )
        {
            return new UserMessageDetail( messageType )
            {
                Message = message,
                PossibleAnswers = MessageType.YesNoCancel,
                DismissAnswer = MessageType.Cancel,
                Severity = severity
            };
        }

        /// <summary>
        /// OK/Cancel builder; it always takes a subtitle, and closing the popup yields Cancel.
        /// </summary>
        private static UserMessageDetail GetOkCancelDetail( UserMessageType messageType, string subtitle, string message, MessageSeverity severity )
        {
            return new UserMessageDetail( messageType )
            {
                Subtitle = subtitle,
                Message = message,
                PossibleAnswers = MessageType.OkCancel,
                DismissAnswer = MessageType.Cancel,
                Severity = severity
            };
        }
    }
}
