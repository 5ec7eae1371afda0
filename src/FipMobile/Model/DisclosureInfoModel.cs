/*
 * Plain data holder with no logic: settable texts, an image URL, a flag for the previous button
 * and two commands, all for a view to bind to.
 */
using System.Windows.Input;

namespace FipMobile.Model
{
    public class DisclosureInfoModel
    {
        public string ImageUrl { get; set; }
        public string Title { get; set; }
        public string RequestDescription { get; set; }
        public string UsageDescription { get; set; }
        public string SettingsDescription { get; set; }
        public string PrivacyPolicyStart { get; set; }
        public string PrivacyPolicyLink { get; set; }
        public string PrivacyPolicyEnd { get; set; }
        public bool IsPreviousButtonVisible { get; set; }
        public ICommand NextCommand { get; set; }

        public ICommand OpenPolicyCommand { get; set; }
    }
}
