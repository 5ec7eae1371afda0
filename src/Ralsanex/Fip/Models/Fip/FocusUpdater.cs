/*
 * Turns raw focus readings into a displayed focus level, a quality grade and a decaying peak
 * value. Update handles one reading at a time. It rounds the level to the granularity, grades it
 * against multi-fiber or single-fiber limits, then refreshes the peak. The peak rises as soon as a
 * reading exceeds it. Otherwise it falls back to the best reading collected since the last reset,
 * once the Seconds component of the elapsed time reaches two.
 */
using System;

namespace Ralsanex.Fip.Models.Fip
{
  public class FocusUpdater
  {
    public const int FocusRefreshRate = 200;

    private const int FocusInsufficientLimitMF = 35;
    private const int FocusMarginalLimitMF = 40;
    private const int FocusInsufficientLimit = 55;
    private const int FocusMarginalLimit = 65;
    private const int FocusGranularity = 1;

    private const int FocusPeakRefreshRate = 2;
    private const int FocusMinThreshold = 2;

    private int _lastMaxFocus;
    private DateTime _lastMaxFocusRefresh;
    private int _currentMaxFocus;
    private int _currentFocus;

    public FocusUpdater()
    {
      _lastMaxFocus = 0;
      // Starts the first peak window when the updater is created.
      _lastMaxFocusRefresh = DateTime.Now;
    }

    public void Update(FipSample sample, int focusLevel, bool multiFiber)
    {
      sample.Focus = UpdateFocusLevel(focusLevel);
      sample.FocusQuality = UpdateFocusQuality(sample.Focus, multiFiber);
      sample.FocusMax = UpdateMaxFocusLevel(FocusPeakRefreshRate);
    }

    private int UpdateMaxFocusLevel(int refreshRate)
    {
      // A new high replaces the peak at once and restarts the window. For example, a peak of 60
      // followed by a reading of 70 gives 70.
      if (_currentFocus > _currentMaxFocus)
      {
        _currentMaxFocus = _currentFocus;
        ResetLastMaxFocus();
      }
      else
      {
        if (_currentFocus > _lastMaxFocus)
        {
          _lastMaxFocus = _currentFocus;
        }

        // Uses the Seconds component of the elapsed TimeSpan. For example, with a peak of 60,
        // readings of 50 and then 45 make the peak 50 once two seconds have passed.
        if ((DateTime.Now - _lastMaxFocusRefresh).Seconds >= refreshRate)
        {
          _currentMaxFocus = _lastMaxFocus;
          ResetLastMaxFocus();
        }
      }
      return _currentMaxFocus;
    }

    private void ResetLastMaxFocus()
    {
      _lastMaxFocus = 0;
      _lastMaxFocusRefresh = DateTime.Now;
    }

    private int UpdateFocusLevel(int focusLevel)
    {
      int granularity = FocusGranularity;

      // Clamps the granularity to 1..100; with the constant of 1, neither branch runs.
      if (granularity < 1)
      {
        granularity = 1;
      }
      else if (granularity > 100)
      {
        granularity = 100;
      }

      // Rounds down to a multiple of the granularity; with a granularity of 1 the value is
      // unchanged, so 47 stays 47.
      _currentFocus = (focusLevel / granularity) * granularity;

      _currentFocus += (((focusLevel - _currentFocus) / granularity) == 1) ? granularity : 0;

      return _currentFocus;
    }

    private FocusLikeliness UpdateFocusQuality(int focus, bool multiFiber)
    {
      FocusLikeliness fq;

      if (multiFiber)
      {
        // Multi-fiber limits: below 35 is NOK, 35 to 39 is Marginal, and 40 or more is OK. For
        // example, 38 is Marginal here.
        if (focus < FocusInsufficientLimitMF)
          fq = FocusLikeliness.NOK;
        else
          fq = (focus < FocusMarginalLimitMF) ? FocusLikeliness.Marginal : FocusLikeliness.OK;
      }
      else
      {
        // Single-fiber limits: below 55 is NOK, 55 to 64 is Marginal, and 65 or more is OK. For
        // example, 38 is NOK here.
        if (focus < FocusInsufficientLimit)
          fq = FocusLikeliness.NOK;
        else
          fq = (focus < FocusMarginalLimit) ? FocusLikeliness.Marginal : FocusLikeliness.OK;
      }

      return fq;
    }
  }
}
