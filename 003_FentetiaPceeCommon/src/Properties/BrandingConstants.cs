/*
 * Product names and logo resource paths for the application. All six SKU logo constants point to
 * the same image, and the SkuLogoOn, SkuLogoOff and SkuLogoSelector fields start at the DHT
 * variants. ProductName is a const alias of DhtProductName, so assemblies that reference it
 * compile its value in.
 */
namespace Fentetia.Pcee.Common.Properties
{
  public static class BrandingConstants
  {
    public const string DaaProductName = "Fentetia Digital Plus Advanced Audio";
    public const string DhtProductName = "Fentetia Digital Plus Home Theater";

    public const string ProductFamilyName = "Fentetia Digital Plus";

    public const string HeadphoneProductName = "Fentetia Headphone";

    public const string SkuLogoOnDAA = "/ddpc;component/Resources/Logos/FentetiaDigitalPlus.png";
    
    public const string SkuLogoOffDAA = "/ddpc;component/Resources/Logos/FentetiaDigitalPlus.png";

    public const string SkuLogoSelectorDAA = "/ddpc;component/Resources/Logos/FentetiaDigitalPlus.png";

    public const string SkuLogoOnDHT = "/ddpc;component/Resources/Logos/FentetiaDigitalPlus.png";
    
    public const string SkuLogoOffDHT = "/ddpc;component/Resources/Logos/FentetiaDigitalPlus.png";

    public const string SkuLogoSelectorDHT = "/ddpc;component/Resources/Logos/FentetiaDigitalPlus.png";

    /// <summary>
    /// Static fields rather than consts, so they can be reassigned at run time and readers see the
    /// current value.
    /// </summary>
    public static string SkuLogoOn = BrandingConstants.SkuLogoOnDHT;
    public static string SkuLogoOff = BrandingConstants.SkuLogoOffDHT;
    public static string SkuLogoSelector = BrandingConstants.SkuLogoSelectorDHT;

    public const string ProductName = DhtProductName;    
    public const string FamilyName = ProductFamilyName;

    /// <summary>
    /// Read from resources when the class is first initialized, so they take the UI culture current
    /// at that moment; InitializeCultures must run first to affect them.
    /// </summary>
    public static string DemoProductName = Resources.IDS_DHT_DEMO;
    public static string TrademarkCopyright = Resources.IDS_DHT_TRADEMARK_COPYRIGHT;
  }
}
