using SymeTra.Controls.Data;

namespace SymeTra
{
    public enum LocatorType
    {
        None = 0, MTLBoot = 1, MTLMain = 2
    }

    public enum LocatorVariant
    {
        Unknown = 0,       
        mtsl = 1
    }

    public enum ProductID
    {
        MTL_BOOT_PID = 0x2000,
        MTL_MAIN_PID = 0x2001
    }

    enum DOWNLOAD_DIRECTION
    {
        Down = 0,
        Up = 1
    };

    /// <summary>
    /// Code is 0 after Invalid's -1, and later members count up by one. Inserting a member
    /// renumbers every member after it.
    /// </summary>
    public enum DOWNLOAD_TARGET
    {
        Invalid = -1,
        Code,
        HardwareConfig,
        SoftwareConfig,
        FrequencyTable,
        MenuProfile,
        SplashScreen,
        FrequencyProfile,
        DataLog,
        Bootloader,
        GeographicOptions,
        AllConfig
    }
}
