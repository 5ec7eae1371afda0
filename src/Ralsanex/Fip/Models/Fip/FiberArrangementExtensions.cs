/*
 * Describes the fiber layout of multi-fiber arrangements: rows times fibers per row, which 1-based
 * fiber numbers are unpopulated, and the resulting active fibers. It also provides a display name
 * per arrangement, and GetFiberArrangement maps that name back to the enum value. GetLinesCount,
 * GetFibersPerLine and GetFirstValidFiberNumber throw ArgumentOutOfRangeException for unlisted
 * values, and the members built on them inherit that.
 */
using System;
using System.Linq;

namespace Ralsanex.Fip.Models.Fip
{
    public static class FiberArrangementExtensions
    {
        /// <summary>
        /// Total positions = rows × fibers per row. Example: Mf2x12_8y8n8y gives 2 × 12 = 24, and
        /// Mf4x12_48y gives 4 × 12 = 48.
        /// </summary>
        public static int GetFibersCount(this FiberArrangement fiberArrangement)
        {
            return GetLinesCount(fiberArrangement) * GetFibersPerLine(fiberArrangement);
        }

        public static int GetLinesCount(this FiberArrangement fiberArrangement)
        {
            switch (fiberArrangement)
            {
                case FiberArrangement.Mf1x8_8y:
                case FiberArrangement.Mf1x12_1n10y1n:
                case FiberArrangement.Mf1x12_2n8y2n:
                case FiberArrangement.Mf1x12_4y4n4y:
                case FiberArrangement.Mf1x12_12y:
                case FiberArrangement.Mf1x16_16y:
                    return 1;
                case FiberArrangement.Mf2x12_2n20y2n:
                case FiberArrangement.Mf2x12_8y8n8y:
                case FiberArrangement.Mf2x12_24y:
                case FiberArrangement.Mf2x16_32y:
                case FiberArrangement.Mf2x12_4n16y4n:
                    return 2;
                case FiberArrangement.Mf4x12_48y:
                    return 4;
                default:
                    throw new ArgumentOutOfRangeException("fiberArrangement");
            }
        }

        public static int GetFibersPerLine(this FiberArrangement fiberArrangement)
        {
            switch (fiberArrangement)
            {
                case FiberArrangement.Mf1x8_8y:
                    return 8;
                case FiberArrangement.Mf1x12_1n10y1n:
                case FiberArrangement.Mf1x12_2n8y2n:
                case FiberArrangement.Mf1x12_4y4n4y:
                case FiberArrangement.Mf1x12_12y:
                case FiberArrangement.Mf2x12_2n20y2n:
                case FiberArrangement.Mf2x12_8y8n8y:
                case FiberArrangement.Mf2x12_24y:
                case FiberArrangement.Mf4x12_48y:
                case FiberArrangement.Mf2x12_4n16y4n:
                    return 12;
                case FiberArrangement.Mf1x16_16y:
                case FiberArrangement.Mf2x16_32y:
                    return 16;
                default:
                    throw new ArgumentOutOfRangeException("fiberArrangement");
            }
        }

        /// <summary>
        /// Returns the 1-based fiber numbers from 1 to the total, skipping excluded ones, in
        /// ascending order. Example: Mf1x12_4y4n4y has 12 positions with 5 to 8 excluded, giving
        /// [1, 2, 3, 4, 9, 10, 11, 12]. The array is sized as total minus excluded count, so the
        /// excluded numbers must be distinct and within 1..total.
        /// </summary>
        public static int[] GetActiveFibers(this FiberArrangement fiberArrangement)
        {
            var excludedIndex = GetExcludedIndexes(fiberArrangement);
            var totalCount = GetFibersCount(fiberArrangement);
            var result = new int[totalCount - excludedIndex.Length];
            int index = 0;
            for (int fiberIndex = 1; fiberIndex < totalCount + 1; fiberIndex++)
            {
                if (!excludedIndex.Contains(fiberIndex))
                {
                    result[index] = fiberIndex;
                    index++;
                }   
            }

            return result;
        }

        /// <summary>
        /// Excluded values are 1-based fiber numbers counted across rows, so on 2x12 arrangements
        /// the second row is 13 to 24. Fully populated arrangements return an empty array.
        /// </summary>
        public static int[] GetExcludedIndexes(this FiberArrangement fiberArrangement)
        {
            switch (fiberArrangement)
            {
                case FiberArrangement.Mf1x12_1n10y1n: return new[] {1, 12};
                case FiberArrangement.Mf1x12_2n8y2n: return new[] { 1, 2, 11, 12 };
                case FiberArrangement.Mf1x12_4y4n4y: return new[] { 5, 6, 7, 8 };
                case FiberArrangement.Mf2x12_2n20y2n: return new[] { 1, 12, 13, 24 };
                case FiberArrangement.Mf2x12_8y8n8y: return new[] { 5, 6, 7, 8, 17, 18, 19, 20 };
                case FiberArrangement.Mf2x12_4n16y4n: return new[] { 1, 2, 11, 12, 13, 14, 23, 24 };
                default: return new int[0];
            }
        }

        /// <summary>
        /// The names are also the lookup keys for GetFiberArrangement, so each must stay unique.
        /// Unlisted values return an empty string.
        /// </summary>
        public static string GetName(this FiberArrangement fiberArrangement)
        {
            switch (fiberArrangement)
            {
                case FiberArrangement.Mf1x8_8y:
                    return "1x8 [8 ○]";
                case FiberArrangement.Mf1x12_1n10y1n:
                    return "1x12 [1 ● | 10 ○ | 1 ●]";
                case FiberArrangement.Mf1x12_2n8y2n:
                    return "1x12 [2 ● | 8 ○ | 2 ●]";
                case FiberArrangement.Mf1x12_4y4n4y:
                    return "1x12 [4 ○ | 4 ● | 4 ○]";
                case FiberArrangement.Mf1x12_12y:
                    return "1x12 [12 ○]";
                case FiberArrangement.Mf1x16_16y:
                    return "1x16 [16 ○]";
                case FiberArrangement.Mf2x12_2n20y2n:
                    return "2x12 [2 ● | 20 ○ | 2 ●]";
                case FiberArrangement.Mf2x12_8y8n8y:
                    return "2x12 [8 ○ | 8 ● | 8 ○]";
                case FiberArrangement.Mf2x12_24y:
                    return "2x12 [24 ○]";
                case FiberArrangement.Mf2x16_32y:
                    return "2x16 [32 ○]";
                case FiberArrangement.Mf4x12_48y:
                    return "4x12 [48 ○]";
                case FiberArrangement.Mf2x12_4n16y4n:
                    return "2x12 [4 ● | 16 ○ | 4 ●]";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Only 12-fiber rows qualify. Example: Mf2x12_24y returns true and Mf2x16_32y returns
        /// false.
        /// </summary>
        public static bool SupportPolarityAndContinuity(this FiberArrangement fiberArrangement)
        {
            return GetFibersPerLine(fiberArrangement) == 12;
        }

        /// <summary>
        /// Walks down from the highest fiber number to the first one not excluded and returns it as
        /// a 0-based index. Example: Mf2x12_4n16y4n has 24 positions with 24 and 23 excluded, so 22
        /// is found and 21 is returned. Mf1x12_12y returns 11.
        /// </summary>
        public static int GetLastValidIndex(this FiberArrangement fiberArrangement)
        {
            var excludedIndex = GetExcludedIndexes(fiberArrangement);
            int lastValidIndex = GetFibersCount(fiberArrangement);
            for (; lastValidIndex > 0; lastValidIndex--)
            {
                if (!excludedIndex.Contains(lastValidIndex))
                {
                    break;
                }
            }

            return lastValidIndex - 1;
        }

        /// <summary>
        /// The values match the first number not listed by GetExcludedIndexes and must be kept in
        /// step with it. For example, Mf1x12_2n8y2n excludes 1 and 2, so it starts at 3.
        /// </summary>
        public static int GetFirstValidFiberNumber(this FiberArrangement fiberArrangement)
        {
            switch (fiberArrangement)
            {
                case FiberArrangement.Mf1x8_8y:
                case FiberArrangement.Mf1x12_4y4n4y:
                case FiberArrangement.Mf1x12_12y:
                case FiberArrangement.Mf1x16_16y:
                case FiberArrangement.Mf2x12_8y8n8y:
                case FiberArrangement.Mf2x12_24y:
                case FiberArrangement.Mf2x16_32y:
                case FiberArrangement.Mf4x12_48y:
                    return 1;
                case FiberArrangement.Mf1x12_1n10y1n:
                case FiberArrangement.Mf2x12_2n20y2n:
                    return 2;
                case FiberArrangement.Mf1x12_2n8y2n:
                case FiberArrangement.Mf2x12_4n16y4n:
                    return 3;
                default:
                    throw new ArgumentOutOfRangeException("fiberArrangement");
            }
        }

        /// <summary>
        /// Scans every enum value and compares its display name with an exact, case-sensitive
        /// string match. If no name matches, it throws ArgumentOutOfRangeException.
        /// </summary>
        public static FiberArrangement GetFiberArrangement(this string arrangementName)
        {
            foreach (var value in Enum.GetValues(typeof (FiberArrangement)))
            {
                if (((FiberArrangement)value).GetName() == arrangementName)
                {
                    return (FiberArrangement) value;
                }
            }

            throw new ArgumentOutOfRangeException("arrangementName");
        }
    }
}
