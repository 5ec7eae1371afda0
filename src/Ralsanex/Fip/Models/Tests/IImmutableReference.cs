/*
 * Exposes a single untyped object reference through a read-only property.
 */
namespace Ralsanex.Fip.Models.Tests
{
    public interface IImmutableReference
    {
        object Reference { get; }
    }
}
