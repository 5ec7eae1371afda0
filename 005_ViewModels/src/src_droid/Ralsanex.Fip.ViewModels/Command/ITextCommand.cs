namespace Ralsanex.Fip.ViewModels.Commands
{
    public interface ITextCommand
    {
        string Text { get; }
    }
}
