/*
 * Result of an options operation, from None (0) to ActivatedFromActivationCode (3).
 */
namespace Ralsanex.Fip.Models.Fip
{
    public enum FipOptionsOperationResult
    {
        None = 0,
        NoOperation = 1,
        Success = 2,
        ActivatedFromActivationCode = 3
    }
}
