/*
 * Stand-in for the Windows Script Host interop (IWshRuntimeLibrary), which no package registry
 * serves. It declares the two dispatch interfaces with the members the program calls, so that on
 * Windows the casts and calls bind late to the Windows Script Host. Nothing of it runs elsewhere.
 */
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport, Guid("41904400-BE18-11D3-A28B-00104BC35032"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WshShell
    {
        [DispId(1002)]
        object CreateShortcut(string pathLink);
    }

    [ComImport, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        [DispId(1005)]
        string TargetPath { get; set; }

        [DispId(2001)]
        void Save();
    }
}
