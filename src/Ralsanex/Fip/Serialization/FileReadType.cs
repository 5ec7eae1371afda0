/*
 * Names three ways of reading a file: All, Preview and DPM.
 */
namespace Ralsanex.Fip.Serialization
{
    public enum FileReadType
    {
        All = 0,
        Preview = 1,
        DPM = 2
    }
}
