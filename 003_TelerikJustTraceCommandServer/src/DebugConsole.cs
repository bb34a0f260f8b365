/*
 * Exposes the Win32 OutputDebugString function so the server can send log text to an attached
 * debugger.
 */
using System.Runtime.InteropServices;

namespace Telerik.JustTrace.CommandServer
{
    internal static class DebugConsole
    {
        [DllImport("kernel32.dll", EntryPoint = "OutputDebugString")]
        internal static extern void OutputDebugString(string lpOutputString);
    }
}
