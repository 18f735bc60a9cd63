namespace SymeTra
{
    /// <summary>
    /// The locator's USB device and its uploader, shared by the main window and the locator page.
    /// </summary>
    public static class AppManager
    {
        public static Callato.CallatoDevice CallatoDeviceInstance = new Callato.CallatoDevice();
        public static MTLUploader locatorInstance = new MTLUploader();
    }
}
