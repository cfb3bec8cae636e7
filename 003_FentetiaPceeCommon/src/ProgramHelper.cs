/*
 * Startup helpers: apply cultures from app settings, create the gateway and check its version,
 * force it out of demo mode, and exit the application. Failures in gateway creation are shown to
 * the user and end the program with an exit code instead of propagating.
 */
namespace Fentetia.Pcee.Common
{
  using System;
  using System.Configuration;
  using System.Globalization;
  using System.Security;
  using System.Threading;
  using System.Windows;
  using Fentetia.Interop;
  using Fentetia.Pcee.Common.Properties;

  public class ProgramHelper
  {
    public static void InitializeCultures()
    {
      string cultureName = ConfigurationManager.AppSettings["culture"];
      string uiCultureName = ConfigurationManager.AppSettings["uiCulture"];

      CultureInfo culture = TryGetCultureInfo(cultureName);
      // A neutral culture such as "fr" is skipped for formatting but still accepted as the UI
      // culture below; "fr-FR" is used for both.
      if ((culture != null) && !culture.IsNeutralCulture)
      {
        Thread.CurrentThread.CurrentCulture = culture;
      }

      culture = TryGetCultureInfo(uiCultureName);
      if (culture != null)
      {
        Thread.CurrentThread.CurrentUICulture = culture;
      }
    }

    public static void ForceRevertFromDemoMode()
    {
      try
      {
        // Initialized before the revert call and disposed afterwards by the using block.
        using (var gateway = new FentetiaGateway())
        {
          gateway.Initialize();

          gateway.ForceRevertFromDemoMode();
        }
      }
      catch
      {
        // Ignore any exceptions whatsoever.
      }
    }

    /// <summary>
    /// A null or empty name gives null. Other names are trimmed, and a name the framework rejects
    /// with ArgumentException also gives null.
    /// </summary>
    private static CultureInfo TryGetCultureInfo(string cultureName)
    {
      if (string.IsNullOrEmpty(cultureName))
      {
        return null;
      }

      try
      {
        return new CultureInfo(cultureName.Trim());
      }
      catch (ArgumentException)
      {
        return null;
      }
    }

    public static FentetiaGateway InitializeAndVerifyVersion()
    {
      FentetiaGateway fentetiaGateway = null;
      try
      {
        Version assemblyVersion = typeof(ProgramHelper).Assembly.GetName().Version;

        fentetiaGateway = new FentetiaGateway();
        Version internalVersion = fentetiaGateway.Version;
        
        if ((internalVersion.Major != assemblyVersion.Major) || (internalVersion.Minor != assemblyVersion.Minor))
        {
          string message = string.Format(CultureInfo.CurrentCulture, Resources.IDS_ERROR_03, internalVersion, assemblyVersion);
          fentetiaGateway.Dispose();
          MessageBox.Show(message, BrandingConstants.DhtProductName, MessageBoxButton.OK, MessageBoxImage.Error);
          // Exit may only request shutdown, so null is still returned and callers must check for
          // it.
          ProgramHelper.Exit(3);
          return null;
        }

        fentetiaGateway.Initialize();
        return fentetiaGateway;
      }
      catch
      {
        // Any failure, including one inside Initialize, disposes a gateway that was created, shows
        // the generic error and exits with code 1.
        if (fentetiaGateway != null)
        {
          fentetiaGateway.Dispose();
        }

        MessageBox.Show(Resources.IDS_ERROR_01, BrandingConstants.DhtProductName, MessageBoxButton.OK, MessageBoxImage.Error);
        Exit(1);
        return null;
      }
    }

    /// <summary>
    /// Uses Application.Shutdown when a WPF application exists, so it closes through its normal
    /// path; otherwise Environment.Exit ends the process.
    /// </summary>
    public static void Exit(int exitCode)
    {
      Application app = Application.Current;
      if (app != null)
      {
        Application.Current.Shutdown(exitCode);
      }
      else
      {
        Environment.Exit(exitCode);
      }
    }
  }
}
