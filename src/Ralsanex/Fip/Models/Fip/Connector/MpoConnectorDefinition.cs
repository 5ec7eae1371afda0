/*
 * Describes multi-fiber connector layouts and keeps a static catalogue of the supported ones. The
 * static constructor builds twelve definitions, one per listed fiber arrangement. Each definition
 * works out its line count, fibers per line and excluded fiber indexes from extension methods on
 * its arrangement when it is constructed, so later reads only return stored values.
 */
using System.Collections.Generic;

namespace Ralsanex.Fip.Models.Fip.Connector
{
  public class MpoConnectorDefinition
  {
    /// <summary>
    /// Filled once by the static constructor before the type is first used; its order is the order
    /// of the initializer below.
    /// </summary>
    public static List<MpoConnectorDefinition> SupportedMpoConnectors { get; private set; }

    static MpoConnectorDefinition()
    {
      SupportedMpoConnectors = new List<MpoConnectorDefinition>
      {
        new MpoConnectorDefinition(FiberArrangement.Mf1x8_8y),
        new MpoConnectorDefinition(FiberArrangement.Mf1x12_1n10y1n),
        new MpoConnectorDefinition(FiberArrangement.Mf1x12_2n8y2n),
        new MpoConnectorDefinition(FiberArrangement.Mf1x12_4y4n4y),
        new MpoConnectorDefinition(FiberArrangement.Mf1x12_12y),
        new MpoConnectorDefinition(FiberArrangement.Mf1x16_16y),
        new MpoConnectorDefinition(FiberArrangement.Mf2x12_2n20y2n),
        new MpoConnectorDefinition(FiberArrangement.Mf2x12_4n16y4n),
        new MpoConnectorDefinition(FiberArrangement.Mf2x12_8y8n8y),
        new MpoConnectorDefinition(FiberArrangement.Mf2x12_24y),
        new MpoConnectorDefinition(FiberArrangement.Mf2x16_32y),
        new MpoConnectorDefinition(FiberArrangement.Mf4x12_48y)
      };
    }

    public FiberArrangement FiberArrangement { get; private set; }
    public int LinesCount { get; private set; }
    public int FibersPerLine { get; private set; }
    public string Description { get; private set; }
    public List<int> ExcludedIndexes { get; private set; }

    public MpoConnectorDefinition(FiberArrangement fiberArrangement)
    {
      FiberArrangement = fiberArrangement;
      LinesCount = fiberArrangement.GetLinesCount();
      FibersPerLine = fiberArrangement.GetFibersPerLine();
      Description = GetDescription(fiberArrangement);
      // Builds a new list from the arrangement's excluded indexes, so each definition holds its
      // own list.
      ExcludedIndexes = new List<int>(fiberArrangement.GetExcludedIndexes());
    }

    public override string ToString()
    {
      return base.ToString();
    }

    private static string GetDescription(FiberArrangement fiberArrangement)
    {
      return string.Empty;
    }
  }
}
