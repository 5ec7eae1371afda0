/*
 * Names thirteen modal states, numbered 0 to 12; None is zero, the default value.
 */
namespace FipApp.States
{
    public enum ModalState
    {
        None = 0,
        Paused = 1,
        Archive = 2,
        Identification = 3,
        Naming = 4,
        Result = 5,
        About = 6,
        AnalysisConfiguration = 7,
        AppSettings = 8,
        Help = 9,
        Support = 10,
        TestConfig = 11,
        PowerMeter = 12
    }
}
