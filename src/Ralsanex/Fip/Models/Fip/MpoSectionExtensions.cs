/*
 * Maps between section and sensor indexes by swapping 1 and 2. The swap is its own inverse, so the
 * reverse direction reuses the same mapping.
 */
using System;

namespace Ralsanex.Fip.Models.Fip
{
  public static class MpoSectionExtensions
  {
    public static int SectionIndexToSensorIndex(this int index)
    {
      switch (index)
      {
        case 0: return 0;
        case 1: return 2;
        case 2: return 1;
        // Any index outside 0 to 2 throws ArgumentOutOfRangeException.
        default: throw new ArgumentOutOfRangeException();
      }
    }

    public static int SensorIndexToSectionIndex(this int index)
    {
      return SectionIndexToSensorIndex(index);
    }
  }
}
