namespace Ralsanex.Fip.Api.Serialization.Extensions
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using System.Security;

  /// <summary>
  ///  Various extension methods for secure string
  /// </summary>
  public static class SecureStringExtensions
  {
    #region Public methods

    /// <summary>Appends set of chars to the secure string.</summary>
    /// <param name="secureStr">Secure string.</param>
    /// <param name="chs">Set of chars.</param>
    public static void AppendChars(this SecureString secureStr, IEnumerable<char> chs)
    {
      // Both checks run before anything is appended, so a null argument leaves secureStr
      // unchanged.
      if (secureStr == null) throw new ArgumentNullException("secureStr");
      if (chs == null) throw new ArgumentNullException("chs");

      // append character by character into secure string
      foreach(char ch in chs)
        secureStr.AppendChar(ch);
    }

    /// <summary>Deep clones secure string.</summary>
    /// <param name="secureStr">Secure string.</param>
    /// <returns>New string with same content.</returns>
    public static SecureString Clone(this SecureString secureStr)
    {
        if (secureStr == null) throw new ArgumentNullException("secureStr");

        // create cloned secure string
        var clonedStr = new SecureString();

        // pass each pair of bytes (see below) into the cloned string
        secureStr.Process((bytes) =>
        {
            // bytes holds two bytes per character, so character i sits at bytes[i * 2] and bytes[i
            // * 2 + 1]. A string of 3 characters gives 6 bytes and indexes 0 to 5. On an empty
            // string Length is 0 and the loop does not run.
            for (var i = 0; i < secureStr.Length; ++i)
            {
                var b1 = bytes[i * 2];
                var b2 = bytes[i * 2 + 1];

                // secure string is UTF-16 (Unicode)
                var ch = BitConverter.ToChar(new[] { b1, b2 }, 0);

                clonedStr.AppendChar(ch);
            }
        });

        // The clone is a new, independent SecureString. The caller owns it and must dispose it.
        return clonedStr;
    }

    /// <summary>
    ///  Secure string processor. Processes secure string as handler function.
    /// </summary>
    /// <typeparam name="T">Type of handler function result.</typeparam>
    /// <param name="secureStr">Secure string.</param>
    /// <param name="handlerFn">Secure handler function.</param>
    /// <returns>Result of handler function.</returns>
    public static T Process<T>(this SecureString secureStr, Func<byte[], T> handlerFn)
    {
      if (secureStr == null) throw new ArgumentNullException("secureStr");
      if (handlerFn == null) throw new ArgumentNullException("handlerFn");

      // empty secure string
      if (secureStr.Length == 0)
        return handlerFn(new byte[0]);

      // ptr stays zero until the allocation succeeds, so the finally block frees only memory that
      // was actually allocated.
      var ptr = IntPtr.Zero;
      // Two bytes per UTF-16 character: 5 characters need 10 bytes. The unmanaged copy ends in a
      // null terminator, which is not copied because bytes.Length leaves it out.
      var bytes = new byte[secureStr.Length * 2];

      // The finally block runs even when handlerFn throws. The array is zeroed after the handler
      // returns, so the handler must not keep a reference to it.
      try
      {
        // NOTE: SecureStringToGlobalAllocUnicode throws exception when there's lack of memory or secure string is null
        // translate secure string into unmanaged string
        ptr = Marshal.SecureStringToGlobalAllocUnicode(secureStr);

        // copy content of unmanaged string into the bytes array
        Marshal.Copy(ptr, bytes, 0, bytes.Length);

        // process content of array
        return handlerFn(bytes);
      }
      finally
      {
        // clear array
        Array.Clear(bytes, 0, bytes.Length);

        // free unmanaged string
        if (ptr != IntPtr.Zero)
          Marshal.ZeroFreeGlobalAllocUnicode(ptr);
      }
    }

    /// <summary>Secure string processor.</summary>
    /// <param name="secureStr">Secure string.</param>
    /// <param name="handlerFn">Secure handler procedure.</param>
    public static void Process(this SecureString secureStr, Action<byte[]> handlerFn)
    {
      if (secureStr == null) throw new ArgumentNullException("secureStr");
      if (handlerFn == null) throw new ArgumentNullException("handlerFn");

      // wrap handler procedure around handler function returning true at all times
      Func<byte[], bool> fn = (bytes) =>
      {
        // The result is discarded. It exists only to reuse the generic overload.
        handlerFn(bytes);
        return true;
      };

      // process the secure string
      Process(secureStr, fn);
    }

    #endregion
  }
}
