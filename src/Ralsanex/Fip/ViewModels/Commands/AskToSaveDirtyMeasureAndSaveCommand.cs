/*
 * Wraps the save-confirmation prompt together with the save itself. Execute gets an
 * AskToSaveDirtyMeasureCommand from the factory, attaches a callback to its OnAnswer and runs it,
 * so all real work happens when the answer arrives. On YES the pending measure is either processed
 * with a forced save or the test is quick-saved. On any answer other than CANCEL, the in-progress
 * test and the measure are reset when something was dirty or handled. This command's own OnAnswer
 * then receives the answer.
 */
namespace Ralsanex.Fip.ViewModels.Commands
{
    using System;
    using Ralsanex.Fip.Models.Measures;
    using Ralsanex.Fip.Models.Tests;
    using Ralsanex.Fip.Models.UserMessages;
    using Ralsanex.Fip.ViewModels.Controllers;
    using Ralsanex.Fip.ViewModels.Models;
    using Ralsanex.Mvvm;

    public class AskToSaveDirtyMeasureAndSaveCommand : DelegateCommand
    {
        private readonly CommandFactory _commandFactory;
        private readonly IMeasureInfo _measureInfo;
        private readonly TestsSubject _testsSubject;

        /// <summary>
        /// Optional result callback. When it is null, the command still saves and resets but
        /// reports nothing.
        /// </summary>
        public Action<MessageType> OnAnswer { get; set; }

        public AskToSaveDirtyMeasureAndSaveCommand(
            CommandFactory commandFactory,
            IMeasureInfo measureInfo,
            TestsSubject testsSubject)
        {
            this._commandFactory = commandFactory;
            this._measureInfo = measureInfo;
            this._testsSubject = testsSubject;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            AskToSaveDirtyMeasureCommand askToSaveDirtyMeasure = this._commandFactory.GetCommand<AskToSaveDirtyMeasureCommand>();
            // This callback can run on a TaskRunner task, because the inner command dispatches a
            // prompted answer that way.
            askToSaveDirtyMeasure.OnAnswer = answer =>
            {
                if (answer == MessageType.CANCEL)
                {
                    if (this.OnAnswer != null)
                        this.OnAnswer(MessageType.CANCEL);
                    return;
                }
                try
                {
                    bool measureHandled = false;
                    if (answer == MessageType.YES)
                    {
                        if (this._measureInfo.HasMeasureToProcess())
                        {
                            // Set before processing and cleared in the finally block, so the flag
                            // is reset even when processing throws.
                            this._measureInfo.TransactionInProgress = true;
                            this._commandFactory.GetCommand<FipMfProcessCommand>().Execute(CaptureCompletionFlags.Complete | CaptureCompletionFlags.ForceSave);
                        }
                        else
                        {
                            this._commandFactory.GetCommand<QuickSaveTestCommand>().Execute(null);
                        }
                        measureHandled = true;
                    }
                    // The non-short-circuit | evaluates FileIsDirty even after the measure was
                    // handled. For an answer of No, the reset happens only when the file is still
                    // dirty.
                    if (askToSaveDirtyMeasure.FileIsDirty() | measureHandled)
                        this.ResetMeasure();

                    if (this.OnAnswer != null)
                        this.OnAnswer(answer);
                }
                catch (Exception ex)
                {
                    Log.LogException(this, ex);
                }
                finally
                {
                    this._measureInfo.TransactionInProgress = false;
                }
            };
            askToSaveDirtyMeasure.Execute(null);

        }
        private void ResetMeasure()
        {
            // Re-applies the in-progress test through ChangeTests, then starts a new measure on
            // the measure info.
            this._testsSubject.ChangeTests(this._testsSubject.InProgressTest, null, true);
            this._measureInfo.StartNewMeasure();
        }
    }
}
