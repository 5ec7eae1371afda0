/*
 * Opens a measure file in three steps. It first runs AskToSaveDirtyMeasureAndSaveCommand, and
 * unless the answer is No, it opens a file picker with a fixed filter list and a start folder. The
 * chosen path then goes to LoadMeasureCommand. Both follow-on commands are fetched from
 * CommandFactory when needed, and the picker reports back through OnFileSelected as a callback.
 */
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.UserPreferences;
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class OpenMeasureCommand : ValidStateCommand
    {
        private readonly IFileSelector _fileSelector;
        private readonly CommandFactory _commandFactory;
        private readonly UserPreferencesModel _userPreferencesModel;
        private readonly TestsSubject _testsSubject;

        public OpenMeasureCommand(IFileSelector fileSelector, UserPreferencesModel userPref, CommandFactory commandFactory, TestsSubject testsSubject) : base()
        {
            _fileSelector = fileSelector;
            _userPreferencesModel = userPref;
            _commandFactory = commandFactory;
            _testsSubject = testsSubject;
        }

        public override void Execute(object parameter)
        {
            var cmd = _commandFactory.GetCommand<AskToSaveDirtyMeasureAndSaveCommand>();
            // OnAnswer must be set before Execute because the picker is only opened from inside
            // this callback. Any answer other than MessageType.No continues to the picker.
            cmd.OnAnswer = answer =>
                           {
                               if (answer == MessageType.No) 
                                   return;
                               _fileSelector.GetFileToOpen(GetFilters(), 
                                                           GetCurrentFolder(),
                                                           OnFileSelected);
                           };
            cmd.Execute(null);
        }

        private void OnFileSelected(string fileToOpen, string fileFolder)
        {
            try
            {
                // Exceptions from loading are logged here instead of propagating back into the
                // file selector's callback.
                _commandFactory.GetCommand<LoadMeasureCommand>().Execute(fileToOpen);
            }
            catch (Exception ex)
            {
                Log.LogException(this, ex);
            }
        }

        /// <summary>
        /// Prefers the current test's SaveFilePath when a test exists and that path is non-empty.
        /// Otherwise it uses the user's default folder, for example when no test is loaded yet.
        /// </summary>
        private string GetCurrentFolder()
        {
            var test = _testsSubject.MeasureTest;
            if (test != null && !string.IsNullOrEmpty(test.SaveFilePath))
                return test.SaveFilePath;
            
            return _userPreferencesModel.DefaultFileFolder;
        }

        /// <summary>
        /// Returns the seven filter types in this fixed order, with CmaxMeasure first.
        /// </summary>
        private FileFilterType[] GetFilters()
        {
            return new List<FileFilterType>
            {
                FileFilterType.CmaxMeasure,
                FileFilterType.Reference,
                FileFilterType.Csv,
                FileFilterType.Pdf,
                FileFilterType.Txt,
                FileFilterType.Xml,
                FileFilterType.Html
            }.ToArray();
        }
    }
}
