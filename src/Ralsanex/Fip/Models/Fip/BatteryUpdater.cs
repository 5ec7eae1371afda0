/*
 * Fills a sample's battery fields and estimates the remaining run time from the charge level and
 * temperature. Each supported probe type has a table of full-charge minutes at 0, 5, 20 and 30 °C.
 * The temperature is clamped into that range and the value is interpolated linearly between the
 * two surrounding points.
 */
using System;
using System.Collections.Generic;

namespace Ralsanex.Fip.Models.Fip
{
    public class BatteryUpdater
    {
        /// <summary>
        /// Full-charge run time in minutes keyed by temperature in °C. Every table needs the keys
        /// 0, 5, 20 and 30 because Update and InterpolateMinutes read them directly.
        /// </summary>
        private static readonly Dictionary<ProbeType, Dictionary<int, int>> _maxMinutesgByTemperature = new Dictionary<ProbeType, Dictionary<int, int>>
        {
            { ProbeType.Ffp400Sm, new Dictionary<int, int> { {30,679}, {20, 667}, {5, 655}, {0, 642}} },
            { ProbeType.Ffp400Mm, new Dictionary<int, int> { {30,437}, {20, 434}, {5, 431}, {0, 426}} },
            { ProbeType.Ffp400Del, new Dictionary<int, int> { {30,437}, {20, 434}, {5, 431}, {0, 426}} }
        };

        public void Update(FipSample sample, int batteryLevel, int currentTemperaturInCelcius, bool batteryConnected, ProbeType fipType)
        {
            Dictionary<int, int> maxMinutesgByTemperature;
            if (!_maxMinutesgByTemperature.TryGetValue(fipType, out maxMinutesgByTemperature))
            {
                // Only the critical flag is cleared here, so level, recharging and remaining
                // minutes keep whatever values the sample already had.
                sample.IsBatteryLevelCritical = false;
                return; // Unknown probe type we do not have FFPs.
            }

            sample.BatteryLevel = batteryLevel;
            sample.BatteryRecharging = batteryConnected;
            sample.IsBatteryLevelCritical = batteryLevel <= 2;

            int batteryLastInMinutes = 0;
            // Clamping to 0..30 keeps every lookup on a table key; -10 °C is treated as 0 and 40
            // °C as 30.
            currentTemperaturInCelcius = Math.Max(0, currentTemperaturInCelcius);
            currentTemperaturInCelcius = Math.Min(30, currentTemperaturInCelcius);

            if (currentTemperaturInCelcius == 30)
            {
                batteryLastInMinutes = maxMinutesgByTemperature[30];
            }
            else if (currentTemperaturInCelcius >= 20)
            {
                batteryLastInMinutes = InterpolateMinutes(maxMinutesgByTemperature, 30, 20, currentTemperaturInCelcius);
            }
            else if (currentTemperaturInCelcius >= 5)
            {
                batteryLastInMinutes = InterpolateMinutes(maxMinutesgByTemperature, 20, 5, currentTemperaturInCelcius);
            }
            else
            {
                batteryLastInMinutes = InterpolateMinutes(maxMinutesgByTemperature, 5, 0, currentTemperaturInCelcius);
            }

            // Example: Ffp400Sm at 25 °C interpolates to 673 minutes, and at 50 % charge 0.5 × 673
            // = 336.5 is truncated to 336.
            float batteryRatio = batteryLevel / 100f;
            sample.RemainingMinute = (int)(batteryRatio * batteryLastInMinutes);

        }

        /// <summary>
        /// Linear interpolation between the table points tempMin and tempMax. Example: Ffp400Sm at
        /// 25 °C gives min 667, range 679 − 667 = 12, ratio (25 − 20) / 10 = 0.5, so 667 + 6 = 673.
        /// The fractional part is truncated.
        /// </summary>
        private int InterpolateMinutes(Dictionary<int, int> maxMinutesgByTemperature, int tempMax, int tempMin, int currentTemperaturInCelcius)
        {
            var minValue = maxMinutesgByTemperature[tempMin];
            var rangeOfValues = maxMinutesgByTemperature[tempMax] - minValue;
            double perCent = (currentTemperaturInCelcius - tempMin) / (double)(tempMax - tempMin);

            return minValue + (int)(rangeOfValues * perCent);
        }
    }
}
