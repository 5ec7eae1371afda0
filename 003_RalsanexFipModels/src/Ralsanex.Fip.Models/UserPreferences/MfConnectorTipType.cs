namespace Ralsanex.Fip.Models.UserPreferences
{
    public enum MfConnectorTipType
    {
        MicrometricTip = 0,
        ThreeStepTriggerTip = 1,
        ThreeStepTransceiverTip = 2
    }
}
