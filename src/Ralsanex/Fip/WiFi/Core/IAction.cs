/*
 * Unit of work that can be processed or cancelled and reports both states.
 */
namespace Ralsanex.Fip.WiFi.Core
{
    internal interface IAction
    {
        bool Processed { get; }

        bool Cancelled { get; }

        void Process();

        void Cancel();
    }
}
