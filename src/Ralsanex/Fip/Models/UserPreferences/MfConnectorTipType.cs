/*
 * Multi-fiber tip kinds numbered 0 to 2. Facing and ThreeStep alias 1, and TwoStep aliases 0.
 */
namespace Ralsanex.Fip.Models.UserPreferences
{
    public enum MfConnectorTipType
    {
        MicrometricTip = 0,
        ThreeStepTriggerTip = 1,
        ThreeStepTransceiverTip = 2,
        Facing = ThreeStepTriggerTip,
        ThreeStep = ThreeStepTriggerTip,
        TwoStep = MicrometricTip
    }
}
