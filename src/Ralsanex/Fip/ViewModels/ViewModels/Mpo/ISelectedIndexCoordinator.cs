using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.ViewModels.ViewModels.Mpo
{
    public interface ISelectedIndexCoordinator
    {
        int SelectedIndex { get; }
        int GetNextTopIndex(int currentIndex);
        int GetNextBottomIndex(int currentIndex);
        int GetNextRightIndex(int currentIndex);
        int GetNextLeftIndex(int currentIndex);
    }

    public enum ProcessStepStatus
    {
        Disabled,
        Enabled,
        Active,
        Todo = Enabled,
        Done = Disabled
    }

}
