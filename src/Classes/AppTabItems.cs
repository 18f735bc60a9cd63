namespace SymeTra.Classes
{
    /// <summary>
    /// The main window's tabs, by their index in tabContrl.
    /// </summary>
    public enum AppTabItems
    {
        Connect = 0,
        Download = 1,
        Jobs = 2,
        Reports = 3,
        Locator = 4,
        Settings = 5
    }
}
