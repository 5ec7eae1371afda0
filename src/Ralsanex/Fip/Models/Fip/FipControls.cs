/*
 * Holds the probe's adjustable capture settings and tracks which ones the host has edited, so they
 * can be sent in one batch. Most setters store their value under a shared lock and mark a dirty
 * bit. The two Update overloads merge probe-reported values only into fields whose bit is clear.
 * GetChanges snapshots every setting and the dirty mask into a reused Changes object, then clears
 * Dirty. It returns null when nothing is dirty or while a BeginChange/EndChange or Change block is
 * still open.
 */
using System;
using Ralsanex.Fip.Device;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Models.Fip
{
  public class FipControls
  {

    /// <summary>
    /// Each setting has its own bit, so several pending edits combine into one value. For example,
    /// a brightness edit and a tip edit give 0x0020 | 0x0100 = 0x0120. All is the union of the ten
    /// bits.
    /// </summary>
    [Flags]
    public enum DirtyFlags{
      None              = 0,
      AutoCenter        = 0x0001,
      AutoFocus         = 0x0002,
      AutoCapture       = 0x0004,
      AutoAnalysis      = 0x0008,
      AutoBrightness    = 0x0010,
      Brightness        = 0x0020,
      Magnification     = 0x0040,
      Connector         = 0x0080,
      Tip               = 0x0100,
      CladdingSize      = 0x0200,
      All               = (AutoCenter | AutoFocus | AutoCapture | AutoAnalysis | AutoBrightness |
                           Brightness | Magnification | Connector | Tip | CladdingSize)
    };

    /// <summary>
    /// Guards the setting fields, the change counter and Dirty. C# locks are reentrant, so
    /// GetChanges can call the AutoCapture getter while it already holds the lock.
    /// </summary>
    private readonly object _controlLock = new object();
    private readonly Changes _changes = new Changes();

    /// <summary>
    /// Depth of open BeginChange calls. GetChanges returns null while it is above zero, so a group
    /// of setter calls is collected together once the outermost EndChange runs.
    /// </summary>
    private int _changesInProgress;
    private bool _autoCenter;
    private bool _autoFocus;
    /// <summary>
    /// AutoCapture uses _autoCapture for Mpo1x8, Mto and Mpo2x12 connectors and this field for
    /// every other connector, so switching connectors brings back that group's last choice.
    /// </summary>
    private bool _autoCaptureSf;
    private bool _autoCapture;
    private bool _autoAnalysis;
    private int _claddingSize;
    private volatile bool _autoBrightness;
    private volatile int _brightness;
    private Magnification _magnification;
    private ConnectorType _connector;
    private Tip _tip;
    /// <summary>
    /// Set when the host changes AutoFocus. The next Update with an autofocus-in-progress flag
    /// consumes it and skips merging that flag once.
    /// </summary>
    private bool _dismissAutoFocusInProgress;
    /// <summary>
    /// Set when Connector changes. It forces the next AutoCapture assignment to mark AutoCapture
    /// dirty even if the value is unchanged.
    /// </summary>
    private bool _connectorChanged;

    public DirtyFlags Dirty { get; private set; }
    /// <summary>
    /// Set by every dirty marking but cleared by neither ClearDirty nor GetChanges, so callers
    /// reset it themselves.
    /// </summary>
    public bool Changed { get; set; }

    public FipControls()
    {
      BrightnessAutoPriority = RunningDevice.Current.PlatformType.IsMobile();
      // Starting with every bit set makes the first GetChanges send all settings. It also makes
      // Update ignore probe values until bits are cleared.
      Dirty = DirtyFlags.All;
    }

    private void SetDirty(DirtyFlags dirtyFlags)
    {
      Dirty |= dirtyFlags;
      Changed = true;
    }

    /// <summary>
    /// Clears only the given bits, without taking the lock or touching Changed. For example, Dirty
    /// 0x0120 with ClearDirty(Tip) leaves 0x0020.
    /// </summary>
    public void ClearDirty(DirtyFlags dirtyFlags)
    {
      Dirty = Dirty & ~dirtyFlags;

    }

    public bool IsDirty()
    {
      return Dirty != DirtyFlags.None;
    }

    public bool IsDirty(DirtyFlags dirtyFlags)
    {
      return (Dirty & dirtyFlags) != DirtyFlags.None;
    }

    internal bool Updating
    {
      get
      {
        return _changesInProgress != 0;
      }
    }

    public void BeginChange()
    {
      lock (_controlLock)
      {
        _changesInProgress++;
      }
    }

    public void EndChange()
    {
      lock (_controlLock)
      {
        _changesInProgress--;
      }
    }

    /// <summary>
    /// EndChange runs in finally so an exception in the action cannot leave the counter raised,
    /// which would make GetChanges return null from then on.
    /// </summary>
    public void Change(Action action)
    {
      BeginChange();
      try
      {
        action();
      }
      finally
      {
        EndChange();
      }
    }

    /// <summary>
    /// Merges values reported by the probe, overwriting only settings whose dirty bit is clear, so
    /// a host edit not yet collected by GetChanges is kept.
    /// </summary>
    public void Update(Magnification magnification, int brightness, bool autoCenter, bool autoFocus)
    {
      lock (_controlLock)
      {
        if (!IsDirty(DirtyFlags.Magnification))
          _magnification = magnification;
        if (!IsDirty(DirtyFlags.Brightness))
          _brightness = brightness;
        // Auto brightness is inferred from the reported level only when BrightnessAutoPriority is
        // false. For example, a brightness of 50 sets it true and 49 sets it false.
        if (!IsDirty(DirtyFlags.AutoBrightness) && !BrightnessAutoPriority)
          _autoBrightness = brightness == 50;
        if (!IsDirty(DirtyFlags.AutoCenter))
          _autoCenter = autoCenter;
        if (!IsDirty(DirtyFlags.AutoFocus))
          _autoFocus = autoFocus;
      }
    }

    public void Update(Magnification magnification, bool autoFocusInProgress)
    {
      lock (_controlLock)
      {
        if (!IsDirty(DirtyFlags.Magnification))
          _magnification = magnification;

        // The autofocus merge stops here while a host edit is pending; magnification has already
        // been merged above either way.
        if (IsDirty(DirtyFlags.AutoFocus))
          return;

        if (_dismissAutoFocusInProgress)
        {
          _dismissAutoFocusInProgress = false;
          return;
        }
        // OR-ing can only switch autofocus on. An in-progress value of true turns false into true,
        // while false leaves the current value unchanged.
        _autoFocus |= autoFocusInProgress;
      }
    }

    public bool AutoCenter
    {
      get { lock (_controlLock) return _autoCenter; }
      set
      {
        lock (_controlLock)
        {
          if (_autoCenter != value)
          {
            _autoCenter = value;
            SetDirty(DirtyFlags.AutoCenter);
          }
        }
      }
    }

    public bool AutoFocus
    {
      get { lock (_controlLock) return _autoFocus; }
      set
      {
        lock (_controlLock)
        {
          if (_autoFocus != value)
          {
            _autoFocus = value;
            SetDirty(DirtyFlags.AutoFocus);
            _dismissAutoFocusInProgress = true;
          }
        }
      }
    }

    public int CladdingSize
    {
      get { lock (_controlLock) return _claddingSize; }
      set
      {
        lock (_controlLock)
        {
          if (_claddingSize != value)
          {
            _claddingSize = value;
            SetDirty(DirtyFlags.CladdingSize);
          }
        }
      }
    }

    public bool AutoCapture
    {
      get
      {
        lock (_controlLock)
        {
          switch (Connector)
          {
            case ConnectorType.Mpo1x8:
            case ConnectorType.Mto:
            case ConnectorType.Mpo2x12:
              return _autoCapture;

            default:
              return _autoCaptureSf;
          }
        }
      }
      set
      {
        lock (_controlLock)
        {
          switch (Connector)
          {
            case ConnectorType.Mpo1x8:
            case ConnectorType.Mto:
            case ConnectorType.Mpo2x12:
              // After a connector switch the value is marked dirty even if unchanged, so the
              // capture setting for the new connector group is sent.
              if (value != _autoCapture || _connectorChanged)
              {
                _autoCapture = value;
                SetDirty(DirtyFlags.AutoCapture);
              }
              break;

            default:
              if (value != _autoCaptureSf || _connectorChanged)
              {
                _autoCaptureSf = value;
                SetDirty(DirtyFlags.AutoCapture);
              }
              break;
          }

          // Cleared on every assignment, so only the first AutoCapture set after a connector
          // change is forced dirty.
          _connectorChanged = false;
        }
      }
    }

    public bool AutoAnalysis
    {
      get { lock (_controlLock) return _autoAnalysis; }
      set
      {
        lock (_controlLock)
        {
          if (_autoAnalysis != value)
          {
            _autoAnalysis = value;
            SetDirty(DirtyFlags.AutoAnalysis);
          }
        }
      }
    }

    public bool AutoBrightness
    {
      get { lock (_controlLock) return _autoBrightness; }
      set
      {
        lock (_controlLock)
        {
          if (_autoBrightness != value)
          {
            _autoBrightness = value;
            SetDirty(DirtyFlags.AutoBrightness);
          }
        }
      }
    }

    public int Brightness
    {
      get { lock (_controlLock) return _brightness; }
      set
      {
        lock (_controlLock)
        {
          if (_brightness != value)
          {
            _brightness = value;
            SetDirty(DirtyFlags.Brightness);
          }
        }
      }
    }

    /// <summary>
    /// During a connection, whether the host or the probe gets to choose auto brightness.
    /// Mobile = host out-prioritizes probe
    /// Others: probe out-prioritizes host
    /// </summary>
    public bool BrightnessAutoPriority { get; private set; }

    public Magnification Magnification
    {
      get { lock (_controlLock) return _magnification; }
      set
      {
        lock (_controlLock)
        {
          if (_magnification != value)
          {
            _magnification = value;
            SetDirty(DirtyFlags.Magnification);
          }
        }
      }
    }

    public bool PowerSaveMode { get; set; }

    public ConnectorType Connector
    {
      get { lock (_controlLock) return _connector; }
      set
      {
        lock (_controlLock)
        {
          if (_connector != value)
          {
            _connector = value;
            SetDirty(DirtyFlags.Connector);
            _connectorChanged = true;
          }
        }
      }
    }

    public Tip Tip
    {
      get { return _tip; }
      set
      {
        if (_tip != value)
        {
          _tip = value;
          SetDirty(DirtyFlags.Tip);
        }
      }
    }

    public Changes GetChanges()
    {
      lock (_controlLock)
      {
        if (Updating || !IsDirty())
        {
          return null;
        }

        // The same Changes instance is filled on every successful call, so a snapshot returned
        // earlier is overwritten by the next one.
        _changes.AutoAnalysis = _autoAnalysis;
        _changes.AutoBrightness = _autoBrightness;
        _changes.AutoCapture = AutoCapture;
        _changes.AutoCenter = _autoCenter;
        _changes.AutoFocus = _autoFocus;
        _changes.CladdingSize = CladdingSize;
        _changes.Brightness = _brightness;
        _changes.Magnification = _magnification;
        _changes.Connector = _connector;
        _changes.Dirty = Dirty;
        _changes.Tip = Tip;

        // Edits made after this snapshot start a fresh dirty set; Changed keeps its value.
        Dirty = DirtyFlags.None;
        return _changes;
      }
    }

    public class Changes
    {
      public DirtyFlags Dirty;
      public bool AutoCenter;
      public bool AutoFocus;
      public bool AutoCapture;
      public bool AutoAnalysis;
      public bool AutoBrightness;
      public int Brightness;
      public int CladdingSize;
      public Magnification Magnification;
      public ConnectorType Connector;
      public Tip Tip;

      public bool IsDirty(DirtyFlags dirtyFlags)
      {
        return (Dirty & dirtyFlags) != DirtyFlags.None;
      }

    }
  }
}
