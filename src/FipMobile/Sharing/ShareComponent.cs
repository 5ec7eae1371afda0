/*
 * Chooses the file format for sharing inspection results, and builds an email subject and a
 * combined HTML body from a list of share models. The static dictionary maps each localized
 * display label to a format identifier. GetDesiredFileFormat reads the stored user preference
 * first. Only when no preference is stored does it ask the user through the message handler,
 * offering labels filtered by connector type and file count. Concrete subclasses implement the two
 * Share overloads that send the files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FipMobile.Files;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Monitoring.Port;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipMobile.Sharing
{
    public abstract class ShareComponent
    {
        #region static fields
        /// <summary>
        /// Keys are the labels shown to the user; values are the identifiers stored as the
        /// preference and returned by GetDesiredFileFormat. The settings picker and the filtering
        /// below both read this dictionary.
        /// </summary>
        public static Dictionary<String, String> AvailableSharingFilesFormats { get; private set; }
        #endregion

        /// <summary>
        /// Starts with a single entry, the localized continue-anyway choice.
        /// </summary>
        protected readonly List<String> PossibleNoInternetBehaviors;
        protected readonly UserPreferencesModel UserPreferencesModel;

        /// <summary>
        /// Shows the format choice dialog; its callback delivers the user's answer.
        /// </summary>
        readonly IUserMessageHandler _userMessageViewModel;

        #region static constructors
        static ShareComponent()
        {
            AvailableSharingFilesFormats = new Dictionary<string, string>
            {
                {Resources.DORLEREX_ConnectorMax2_CMax2, PortPictureSharingFileFormat.CMax2FileFormat},
                {Resources.CurrentFiberImagePNG, PortPictureSharingFileFormat.PngFileFormat},
                {Resources.FullMfConnectorImagePNG, PortPictureSharingFileFormat.FullMfPngFileFormat}
            };
        }
        #endregion

        protected ShareComponent(UserPreferencesModel userPreferencesModel, IUserMessageHandler userMessageViewModel)
        {
            UserPreferencesModel = userPreferencesModel;
            _userMessageViewModel = userMessageViewModel;

            PossibleNoInternetBehaviors = new List<string>(){Resources.ContinueAnyway};
        }

        /// <summary>
        /// Turns a null preference into the empty string, so callers only need a length check.
        /// </summary>
        string GetPreferredFileSharingFileFormat()
        {
            return UserPreferencesModel.PreferredSharingFileFormat ?? String.Empty;
        }

        /// <summary>
        /// Returns a format identifier, or the empty string when nothing was chosen. Example: a
        /// stored full-MF preference with only non-MPO connectors returns the PNG identifier. With
        /// no stored preference and multipleFiles true, only the two non-full-MF labels are
        /// offered.
        /// </summary>
        public string GetDesiredFileFormat(ConnectorType[] connectorTypes, bool multipleFiles)
        {
            // Full-MF PNG applies only when at least one connector is one of the three MPO
            // variants; a null array counts as none.
            bool isMfFormatAvailable = (connectorTypes != null && (
                                            connectorTypes.Contains(ConnectorType.ConnectorTypeAdvancedMPO) ||
                                            connectorTypes.Contains(ConnectorType.ConnectorTypeMPO) ||
                                            connectorTypes.Contains(ConnectorType.ConnectorTypeUniversalMPO)));

            // Default String.Empty : What will make the select file format appear
            var choosenFormat = GetPreferredFileSharingFileFormat();
            if (choosenFormat.Length > 0)
            {
                // A stored full-MF preference falls back to plain PNG when no MPO connector is
                // present or when several files are shared. That matches the case where the dialog
                // below leaves full-MF out.
                if (choosenFormat == PortPictureSharingFileFormat.FullMfPngFileFormat && (!isMfFormatAvailable || multipleFiles))
                    choosenFormat = PortPictureSharingFileFormat.PngFileFormat;

                return choosenFormat;
            }

            string[] possibleFormats;
            if (!isMfFormatAvailable || multipleFiles)
            {
                // Sized one smaller than the dictionary to leave out its single full-MF entry; the
                // loop fills the remaining labels in enumeration order.
                possibleFormats = new string[AvailableSharingFilesFormats.Count - 1];

                int i = 0;
                foreach (var format in AvailableSharingFilesFormats)
                {
                    if (format.Value != PortPictureSharingFileFormat.FullMfPngFileFormat)
                        possibleFormats[i++] = format.Key;
                }
            }
            else
            {
                possibleFormats = new string[AvailableSharingFilesFormats.Count];
                // Every label is offered when an MPO connector is present and only one file is
                // shared.
                AvailableSharingFilesFormats.Keys.CopyTo(possibleFormats, 0);
            }

            try
            {
                // With a single format there is nothing to ask, so that format is taken directly.
                if (AvailableSharingFilesFormats.Count > 1)
                {
                    var userChoice = string.Empty;
                    var message = UserMessageDetail.CreateMessage(UserMessageType.ChooseSharingFileFormat);
                    message.UserChoices = possibleFormats;
                    // The callback maps the chosen display label back to its identifier; a cancel
                    // leaves userChoice empty. userChoice is read as soon as SetMessage returns.
                    _userMessageViewModel.SetMessage(message, answer =>
                    {
                        if (answer != MessageType.Cancel)
                            userChoice = AvailableSharingFilesFormats[message.Choice];
                    });

                    choosenFormat = userChoice;
                }
                else
                {
                    choosenFormat = possibleFormats[0];
                }
            }
            catch (Exception)
            {
                choosenFormat = String.Empty;
            }

            return choosenFormat;
        }

        /// <summary>
        /// Concatenates each non-empty HtmlContent under a fixed header, with a horizontal-rule
        /// separator before every block and one more after the last. Two non-empty models give:
        /// header, rule, A, rule, B, rule, closing tags. An empty list, or content that is empty
        /// everywhere, returns the empty string. Every HtmlContent must be non-null, since Equals
        /// is called on it.
        /// </summary>
        public static string CreateFinalHtml(IList<ShareFileModel> shareFileModels)
        {
            if (shareFileModels.All(shareFileModel => shareFileModel.HtmlContent.Equals(string.Empty)))
                return string.Empty;

            var finalHtmlResultContent = @"<html>
                                                                    <head>
                                                                      <title>
                                                                      </title>
                                                                    </head>
                                                                    <body link=""#00AEEF"" alink=""#00AEEF"" vlink=""#00AEEF"">
                                                                      <div>
                                                                        <b>
                                                                          <u>
                                                                            DORLEREX Fiber Inspection Results
                                                                          </u>
                                                                        </b>
                                                                      </div>";


            foreach (var validShareFileModel in shareFileModels.Where(shareFileModel => !shareFileModel.HtmlContent.Equals(string.Empty)))
            {
                finalHtmlResultContent += "<div><br><hr color=\"black\"/><br></div>";

                finalHtmlResultContent += validShareFileModel.HtmlContent;
            }
            finalHtmlResultContent += "<div><br><hr color=\"black\"/><br></div>";
            finalHtmlResultContent += "</body></html>";
            return finalHtmlResultContent;
        }

        public static string CreateEmailSubject(IList<ShareFileModel> shareFileModels)
        {
            if (shareFileModels.Count <= 0)
                return string.Empty;

            // The subject names only the first file; Path.GetFileName drops its directory.
            var emailSubject = Resources.DORLEREX_FIPResult + " " + Path.GetFileName(shareFileModels[0].FilePath);

            // Example: three models give the first file's name followed by the and-others text
            // formatted with 2. A single model gives the name alone.
            if (shareFileModels.Count == 2)
                emailSubject = emailSubject + " " + Resources.General_AndOneOther;

            else if (shareFileModels.Count > 2)
                emailSubject = emailSubject + " " + string.Format(Resources.General_AndXOthers, shareFileModels.Count - 1);

            return emailSubject;
        }

        /// <summary>
        /// Implemented by subclasses, which define the meaning of the bool result and when
        /// completionHandler runs.
        /// </summary>
        public abstract bool Share(List<ShareFileModel> shareFileModels, Action completionHandler);

        public abstract bool Share(ShareFileModel shareFileModel, Action completionHandler);
    }
}
