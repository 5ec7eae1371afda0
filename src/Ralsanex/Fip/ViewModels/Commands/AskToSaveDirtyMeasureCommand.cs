/*
 * Decides whether the current measure has unsaved work and, if it does, asks the user to confirm.
 * Execute first waits for any running save of the measure test, polling every 500 ms. When the
 * work is dirty, it shows a ConfirmationNew message and forwards the answer to OnAnswer on a
 * TaskRunner task. Otherwise it calls OnAnswer synchronously with No.
 */
namespace Ralsanex.Fip.ViewModels.Commands
{
    using System;
    using Ralsanex.Fip.Models.Measures;
    using Ralsanex.Fip.Models.Tests;
    using Ralsanex.Fip.Models.UserMessages;
    using Ralsanex.Fip.ViewModels.Models;
    using Ralsanex.Mvvm;

    public class AskToSaveDirtyMeasureCommand : DelegateCommand
    {
        private readonly TestsSubject _testsSubject;
        private readonly IUserMessageHandler _userMessage;
        private readonly IMeasureInfo _measureInfo;

        public Action<MessageType> OnAnswer { get; internal set; }

        public AskToSaveDirtyMeasureCommand(TestsSubject testsSubject, IUserMessageHandler userMessage, IMeasureInfo measureInfo)
        {
            this._testsSubject = testsSubject;
            this._userMessage = userMessage;
            this._measureInfo = measureInfo;
        }

        public override bool CanExecute(object parameter)
        {
           return true;
        }

        public override void Execute(object parameter)
        {
            if (this._testsSubject.MeasureTest != null)
            {
                // Blocks the calling thread until SaveInProgress clears. CaptureComplete sets that
                // flag around a forced save, so dirtiness is judged only after such a save ends.
                while (this._testsSubject.MeasureTest.SaveInProgress)
                {
                    TaskRunner.Current.Sleep(500);
                }
            }

            if (this.FileIsDirty())
            {
                this._userMessage.SetMessage(UserMessageType.ConfirmationNew, answer =>
                    {
                        if (this.OnAnswer != null)
                            TaskRunner.Current.Run(() => this.OnAnswer(answer));
                    });
                return;
            }
            if (this.OnAnswer != null)
                this.OnAnswer(MessageType.No);
        }

        /// <summary>
        /// The checks run in this order. A NextFipTest modification defers to HasMeasureToProcess.
        /// A TestFlowTest modification or a null measure test is not dirty. A test with neither
        /// Dirty nor Load set counts as dirty. Otherwise the measure's IsDirty decides.
        /// </summary>
        public bool FileIsDirty()
        {
            if (this._testsSubject.CurrentModification is NextFipTest)
                return this._measureInfo.HasMeasureToProcess();

            if (this._testsSubject.CurrentModification is TestFlowTest)
                return false;

            FipTest test = this._testsSubject.MeasureTest;
            if (test == null)
                return false;

            if (!test.IsStateSet(FipTestState.Dirty) && !test.IsStateSet(FipTestState.Load))
                return true;

            if (test is TestFlowTest)
                return false;
            
            return test.Measure.IsDirty;
        }
    }
}
