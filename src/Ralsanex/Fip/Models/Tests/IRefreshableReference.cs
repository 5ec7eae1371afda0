/*
 * Exposes an untyped reference plus a Refresh call that takes an int timeout and returns a bool.
 */
namespace Ralsanex.Fip.Models.Tests
{
    public interface IRefreshableReference
    {
        object Reference { get; }

        bool Refresh(int timeout);
    }
}
