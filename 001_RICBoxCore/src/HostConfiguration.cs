namespace RICBox.Core;

public class DriverInfo
{
    /// <summary>
    /// Leaves DriverVersion null until it is set.
    /// </summary>
    public DriverInfo()
    {
    }

    public DriverInfo(string driverVersion)
    {
        DriverVersion = driverVersion;
    }

    public string DriverVersion { get; set; }
}

/// <summary>
/// Defines how the RICBox should be customized
/// </summary>
public class HostConfiguration
{
    /// <summary>
    /// Each instance gets its own dictionary, so entries added to one configuration do not appear
    /// in another.
    /// </summary>
    public Dictionary<string, object> Extra { get; set; } = new();
    public const string RICBoxMenuItems = "RICBoxMenuItems";

    /// <summary>
    /// Create a Host Configuration with default settings
    /// </summary>
    public HostConfiguration()
    {
        // define ProductPluginScreen
        // Custom screens, if any, are not part of the default set
        // If you need both AutoGUI and Manufacturer-specific Custom Screen,
        // customScreen should derive from ProductPluginWindow,
        // and hold "content" in which is your manufacturer custom UI.
        Screens = DefaultScreens;

        // Default default screen is Control Panel
        DefaultScreen = ProductPluginScreen.ControlPanel;

        // Show the wizard when we have a new product.
        ShowWizardForNewProduct = true;

        // Screens and menus start from the static defaults. These are enum values and are copied,
        // so changing an instance leaves the defaults as they were.
        Menus = DefaultMenus;

        ShowProductConfigurationManagerButton = true;

        RegisterOffsetDisplayName = "Offset";

        // Properties not set here keep their type defaults: false for compact view, custom
        // connection settings and hidden lock buttons, and the enum's zero value for word size.
        ShowProgramAndReadButtons = true;
    }

    /// <summary>
    /// Custom is not included, so HasCustomScreen is false until a caller adds that flag.
    /// ControlPanel is included, so the default DefaultScreen is one of the allowed screens.
    /// </summary>
    public static ProductPluginScreen DefaultScreens { get; } = ProductPluginScreen.ControlPanel | ProductPluginScreen.Wizard | ProductPluginScreen.ConfigurationView | ProductPluginScreen.RegisterView;

    public static ProductPluginMenu DefaultMenus { get; } = ProductPluginMenu.File | ProductPluginMenu.Tools | ProductPluginMenu.Help;

    /// <summary>
    /// Which screens are allowed to be shown
    /// </summary>
    public ProductPluginScreen Screens { get; set; }

    /// <summary>
    /// Default screen of the product control panel when a product is opened
    /// </summary>
    public ProductPluginScreen DefaultScreen { get; set; }

    /// <summary>
    /// Open the wiard if there is a new product
    /// </summary>
    public bool ShowWizardForNewProduct { get; set; }

    /// <summary>
    /// Enable the Manufacturer-specific "custom" screen
    /// </summary>
    public bool HasCustomScreen => Screens.HasFlag(ProductPluginScreen.Custom);

    /// <summary>
    /// Use a more compact register view which can allow for more registers to be displayed on one page
    /// </summary>
    public bool UseCompactRegisterView { get; set; }

    /// <summary>
    /// Size of a word (number of data displayed per line)
    /// </summary>
    public RegisterViewWordSize RegisterViewWordSize { get; set; }

    /// <summary>
    /// The manufacturer plugin holds connection settings (e.g., FT4222 speed, TTL, I2C, SPI).
    /// If set to true the Product window will not show connection specific setups like FT4222, but will hold the place for custom settings
    /// </summary>
    public bool HasCustomConnectionSettings { get; set; }

    /// <summary>
    /// If the plugin has a problem with the registers being locked or unlocked physically on the part, then this can hide the buttons
    /// </summary>
    public bool HideLockButtons { get; set; }

    /// <summary>
    /// Which menus to show
    /// </summary>
    public ProductPluginMenu Menus { get; set; }

    /// <summary>
    /// Show the product configuration manager button
    /// </summary>
    public bool ShowProductConfigurationManagerButton { get; set; }

    /// <summary>
    /// How the register offset should be displayed in the register view
    /// </summary>
    public string RegisterOffsetDisplayName { get; set; }

    /// <summary>
    /// Show program and read buttons in the Configuration view
    /// </summary>
    public bool ShowProgramAndReadButtons { get; set; }
}
