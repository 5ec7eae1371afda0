/*
 * Keeps a PDF file path together with the action to run when the PDF is closed; a single call sets
 * both.
 */
using System;

namespace FipMobile.Utilities
{
   public class PdfHandler
   {
      public String PdfFilePath { get; private set; }
      public Action OnCloseAction { get; private set; }

      public void SetPdfFilePath( string pdfFilePath, Action onCloseAction )
      {
         PdfFilePath = pdfFilePath;
         OnCloseAction = onCloseAction;
      }
   }
}
