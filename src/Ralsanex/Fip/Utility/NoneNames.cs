namespace Ralsanex.Fip.Utility
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using FipResources = Ralsanex.Fip.Resources.Properties.Fip.Resources;

  /// <summary>
  /// The names that "None" (no identifier) takes in the languages of the application, so that a "None" saved
  /// under one language is read as "None" under another.
  /// </summary>
  internal static class NoneNames
  {
    /// <summary>
    /// Built once on first use; Lazy's default mode is thread-safe.
    /// </summary>
    private static readonly Lazy<HashSet<string>> Names = new Lazy<HashSet<string>>(GetNames);

    /// <summary>
    /// True when <paramref name="name"/> is not empty and is one of the names of "None".
    /// </summary>
    public static bool ContainsNonEmpty(string name)
    {
      return !string.IsNullOrEmpty(name) && Names.Value.Contains(name);
    }

    private static HashSet<string> GetNames()
    {
      // Ordinal, so the match is case-sensitive.
      var names = new HashSet<string>(StringComparer.Ordinal);
      // Cultures without their own string fall back to the neutral one; the set keeps a single
      // copy.
      foreach (var culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
      {
        var name = FipResources.ResourceManager.GetString(nameof(FipResources.AutoNamingNone), culture);
        if (!string.IsNullOrEmpty(name))
          names.Add(name);
      }
      return names;
    }
  }
}
