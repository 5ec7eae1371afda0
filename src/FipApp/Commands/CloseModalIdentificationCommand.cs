/*
 * Closes the identification modal page once the entered identification is acceptable, then carries
 * it over to the current test. In increment mode it saves the stored identification and renames
 * the test from the autonaming. Otherwise it applies a dirty identification to the test's valid
 * measure, re-saves a saved measure, and renames or moves the test when the resulting file name
 * changed. CanExecute combines the base enable flag, the user-message state and autonaming
 * validity, and Execute re-checks it before doing any work.
 */
using System.IO;
using FipApp.States;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.ViewModels.Models;

namespace FipApp.Commands
{
    internal class CloseModalIdentificationCommand : CloseModalPageCommand
    {
        /// <summary>
        /// The tab view model currently shown; it is told to PrepareToLeave before being replaced
        /// and whenever CanExecute is queried.
        /// </summary>
        private TabbedViewModel _currentViewModel;
        private readonly IAutonaming _autonaming;
        private readonly IdentificationService _identificationService;
        private readonly TestsSubject _testsSubject;
        private readonly IFileService _fileService;
        private readonly IdentificationProxy _identificationProxy;
        private readonly IUserMessageHandler _userMessageViewModel;

        public CloseModalIdentificationCommand(ApplicationStatesSubject applicationStates, IAutonaming autonaming, TestsSubject testsSubject, IdentificationService identificationService, IFileService fileService, IdentificationProxy identificationProxy, IUserMessageHandler userMessageViewModel, IAnalyticsTracker analyticsTracker)
            : base(applicationStates, analyticsTracker)
        {
            _autonaming = autonaming;
            _testsSubject = testsSubject;
            _identificationService = identificationService;
            _fileService = fileService;
            _identificationProxy = identificationProxy;
            _userMessageViewModel = userMessageViewModel;
        }

        public TabbedViewModel CurrentViewModel
        {
            get { return _currentViewModel; }
            internal set
            {
                // Only a previous, different view model is notified; setting the same instance
                // again or replacing null does not call PrepareToLeave.
                if (_currentViewModel != value && _currentViewModel != null)
                {
                    _currentViewModel.PrepareToLeave();
                }
                _currentViewModel = value;
                RaiseCanExecuteChanged();
            }
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            // PrepareToLeave runs on every CanExecute call, including the one made by Execute, and
            // always before the validity check below.
            if (CurrentViewModel != null)
            {
                CurrentViewModel.PrepareToLeave();
            }

            //No message
            if (_userMessageViewModel.CurrentMessage != null
                && _userMessageViewModel.CurrentMessage.UserMessageType != UserMessageType.IdentificationInvalid)
            {
                // Any displayed message other than IdentificationInvalid blocks closing. With no
                // message, or with the invalid-identification message, the decision falls to the
                // identification check.
                return false;
            }

            return IsIdentificationModelValid();
        }
        
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            // DoFinalValidation runs before the modal state is reset, so it still sees
            // ModalState.Naming when the naming page is the one closing. Because base.Execute is
            // not called, the base's Result-page analytics event is not sent from here.
            DoFinalValidation();

            // The save's own progress message must not keep the page open (base.Execute checks CanExecute again).
            ApplicationStates.SetModalState(ModalState.None);
        }

        private bool IsIdentificationModelValid()
        {
            bool valid;
            // The generated file name is discarded; only the validity flag returned through the
            // out parameter decides.
            _autonaming.GetFileName(_identificationProxy.CurrentIdentification, out valid);
            return valid;
        }

        //Update saved name
        private void DoFinalValidation()
        {
            FipTest current = _testsSubject.CurrentModification;
            FipIdentification currentIdentification = _identificationProxy.CurrentIdentification;

            // With a current test and an incrementing identification, the stored identification is
            // saved and the test renamed from the autonaming name without extension. Every other
            // case, including no current test, goes through CheckFileNameChange.
            if (current != null && currentIdentification.SupportIncrement)
            {
                _identificationService.SaveStoredIdentification();
                //No autonaming for test flow
                if (current != null && !(current is TestFlowTest))
                {
                    //Refresh test name
                    var testName = _autonaming.GetFileNameWithoutExtension(currentIdentification);
                    current.ChangeTestName(testName);
                }
            }
            else
            {
                CheckFileNameChange();
            }
        }

        private void CheckFileNameChange()
        {
            FipTest current = _testsSubject.CurrentModification;
            FipIdentification currentIdentification = _identificationProxy.CurrentIdentification;

            if (current == null)
            {
                return;
            }
            
            // Without a valid measure there is no file name to compare, so nothing is applied or
            // renamed.
            ICmaxMeasure validMeasure = current.GetValidMeasure();
            if (validMeasure == null)
            {
                return;
            }

            //Dirty identification correctly applied to measure
            if (currentIdentification.IsDirty)
            {
                // A dirty identification clears the test's report path and copies the
                // identification onto the measure. It re-saves the measure file only if the test
                // is already Saved, then commits both copies so neither stays dirty.
                current.ReportFilePath = string.Empty;
                validMeasure.Identification.ApplyIdentification(currentIdentification);
                if (current.IsStateSet(FipTestState.Saved))
                {
                    _fileService.SaveMeasure(validMeasure, true);
                }
                validMeasure.Identification.CommitChanges();
                currentIdentification.CommitChanges();
            }

            // File name choice: the Naming page uses the custom name and flags the test
            // CustomName, and a test without a custom name gets the autonaming name. A
            // custom-named test outside Naming keeps the measure's current file name, which then
            // matches and returns below.
            string fileName = validMeasure.FileName;
            if (ApplicationStates.ModalState == ModalState.Naming)
            {
                _autonaming.Refresh(_identificationProxy.MeasureIdentification);
                fileName = _autonaming.CustomFileName;
                _testsSubject.CurrentModification.State |= FipTestState.CustomName;
            }
            else if (!_testsSubject.CurrentModification.IsStateSet(FipTestState.CustomName))
            {
                fileName = _autonaming.GetFileName(_identificationProxy.CurrentIdentification);
            }
            
            //nothing to refresh, filename didn't change
            if (Path.GetFileNameWithoutExtension(fileName) == validMeasure.FilenameWithoutExtension)
            {
                // The comparison ignores the extension: a new name "Run1" with an extension
                // against an existing "Run1" returns here without renaming.
                return;
            }

            // A Refused test is moved to the new name through TestsSubject; other tests are
            // renamed in place.
            if (_testsSubject.CurrentModification.IsStateSet(FipTestState.Refused))
            {
                _testsSubject.MoveTest(fileName);
            }
            else
            {
                _testsSubject.CurrentModification.ChangeTestName(fileName);
            }

            // Autonaming is refreshed from the current identification only for tests without a
            // custom name.
            if (!_testsSubject.CurrentModification.IsStateSet(FipTestState.CustomName))
            {
                _autonaming.Refresh(_identificationProxy.CurrentIdentification);
            }
        }
    }
}
