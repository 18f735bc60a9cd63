// Replacement for the Shell32 interop assembly (Microsoft Shell Controls And Automation): the
// Windows Shell's COM types, declared here with only the members the program calls.
using System.Runtime.InteropServices;

namespace Shell32
{
    /// <summary>
    /// IShellDispatch, the interface of the Shell object (CLSID 13709620-C279-11CE-A49E-444553540000).
    /// </summary>
    [ComImport, Guid("D8F015C0-C278-11CE-A49E-444553540000"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Shell
    {
        /// <summary>
        /// The folder at a path; null when the Shell cannot open it.
        /// </summary>
        [DispId(0x60020002)]
        Folder NameSpace(object vDir);
    }

    [ComImport, Guid("BBCBDE60-C3FF-11CE-8350-444553540000"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Folder
    {
        [DispId(0x60020005)]
        FolderItem ParseName(string bName);

        /// <summary>
        /// The text of a detail column for an item, as Explorer's details view shows it.
        /// </summary>
        [DispId(0x60020009)]
        string GetDetailsOf(object vItem, int iColumn);
    }

    [ComImport, Guid("FAC32C80-CBE4-11CE-8350-444553540000"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface FolderItem
    {
    }
}
