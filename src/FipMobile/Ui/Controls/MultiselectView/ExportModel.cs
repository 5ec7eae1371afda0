/*
 * Carries the file paths to export together with a subject title and text to accompany them.
 */
using System.Collections.Generic;

namespace FipMobile.Ui.Controls.MultiselectView
{
    public class ExportModel
    {
        public List<string> FilesPathToExport;

        public string AccompanimentSubjectTitle;

        public string AccompanimentText;
    }
}
