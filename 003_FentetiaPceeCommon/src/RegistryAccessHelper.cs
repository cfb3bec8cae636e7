namespace Fentetia.Pcee.Common
{
  using System;
  using System.Globalization;
  using System.Security;
  using Microsoft.Win32;

  /// <summary>
  /// Allows read access to the registry keys used by DDP.
  /// </summary>
  public static class RegistryAccessHelper
  {
    /// <summary>
    /// Reads HKLM read-only. A missing key, a missing value, or an access denial returns
    /// defaultValue. A stored value of another type makes the cast throw InvalidCastException,
    /// which is not caught.
    /// </summary>
    public static TValue GetAppKeyValue<TValue>(string key, TValue defaultValue)
    {
      if (key == null)
      {
        throw new ArgumentNullException("key");
      }

      try
      {
        using (RegistryKey appKeys = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Fentetia\\FentetiaDigitalPlus\\AppKeys", /*writable*/false))
        {
          if (appKeys == null)
          {
            return defaultValue;
          }

          // Value names in the registry begin with a GUID followed by the key.
          string keyValueName = string.Format(
            CultureInfo.InvariantCulture,
            "{{DD0DF94B-53A2-4a92-854E-91F42E28FD7B}},{0}",
            key);

          return (TValue)appKeys.GetValue(keyValueName, defaultValue);
        }
      }
      catch (SecurityException)
      {
        return defaultValue;
      }
      catch (UnauthorizedAccessException)
      {
        return defaultValue;
      }
    }
  }
}
