/*
 * Lets an observer receive a subject's modifications through SubjectChange.
 */
namespace Ralsanex.Fip.ViewModels
{
    public interface IObserver<TModifications>
    {
        void SubjectChange(TModifications modifications);
    }
}
