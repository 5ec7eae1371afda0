/*
 * Shows a ProgressView inside the default ratio content layout.
 */
using FipMobile.UiNew.Pages;

namespace FipMobile.UiNew
{
  internal class FileMigrationInProgressView : RatioContentView
  {
    public FileMigrationInProgressView() : base(new ProgressView())
    {
    }
  }
}
