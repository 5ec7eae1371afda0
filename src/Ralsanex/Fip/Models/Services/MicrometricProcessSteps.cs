/*
 * Names three measure stages: new, has a measure to process, and completed.
 */
namespace Ralsanex.Fip.Models.Services
{
    public enum MicrometricProcessSteps
    {
        NewMeasure,
        HasMeasureToProcess,
        Completed
    }
}
