/*
 * An ICommand that also carries a read-only Text string.
 */
namespace Ralsanex.Fip.ViewModels.Commands
{
    public interface ITextCommand : System.Windows.Input.ICommand
    {
        string Text { get; }
    }
}
