/*
 * Supplies action parameters, untyped or as a requested ActionParamsBase subtype, and takes
 * parameters on completion.
 */
namespace Ralsanex.Fip.WiFi.Core
{
    internal interface IActionCompleteHandler
    {
        ActionParamsBase GetParams();

        TActionParams GetParams<TActionParams>() where TActionParams : ActionParamsBase;

        void OnComplete(ActionParamsBase parameters);
    }
}
