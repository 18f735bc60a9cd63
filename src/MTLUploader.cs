using SymeTra.Common;
using SymeTra.Controls.Data;
using System;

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

    /// <summary>
    /// The locator seen through the USB device: its mode from the product id, and the writing
    /// of an image to it.
    /// </summary>
    public class MTLUploader
    {
        public LocatorType Value { get; private set; }
        public LocatorVariant Variant { get; set; }

        public void Connect(ProductID pid)
        {
            Value = pid == ProductID.MTL_BOOT_PID ? LocatorType.MTLBoot : pid == ProductID.MTL_MAIN_PID ? LocatorType.MTLMain : LocatorType.None;
        }

        public void Disconnect()
        {
            Value = LocatorType.None;
        }

        /// <summary>
        /// Writes the image's blocks in order to the target, reporting percent done. The device
        /// throws IOException when it is gone.
        /// </summary>
        public void Download(LdrImage image, DOWNLOAD_TARGET target, Action<int> progress)
        {
            long total = 0, sent = 0;
            foreach (byte[] block in image.Blocks) total += block.Length;
            foreach (byte[] block in image.Blocks)
            {
                AppManager.CallatoDeviceInstance.writeData((int)target, sent, block);
                sent += block.Length;
                progress((int)(sent * 100 / total));
            }
        }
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
