/*
 * Holds a title and its choice view models and moves the selection between the choices by label.
 */
using System.Collections.Generic;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class AnalysisConfigurationItemViewModel : BaseViewModel
    {
        public string Title { private set; get; }
        public List<AnalysisConfigurationItemChoiceViewModel> Choices { private set; get; }

        public AnalysisConfigurationItemViewModel(string title, List<AnalysisConfigurationItemChoiceViewModel> choices)
        {
            Title = title;
            Choices = choices;
        }

        /// <summary>
        /// Sets Selected on every choice: true where Name equals selectedName and false elsewhere,
        /// so an unknown name leaves no choice selected.
        /// </summary>
        public void ChangeSelection(string selectedName)
        {
            foreach (var choice in Choices)
            {
                choice.Selected = (choice.Name == selectedName);
            }
        }
    }
}
