using System.Runtime.InteropServices;

namespace Telerik.JustTrace.CommandServer.Interop
{
    /// <summary>
    /// The MemoryProfiler interface.
    /// </summary>
    [ComImport, Guid("DCF54E84-8D1C-4BC4-AED2-7F63742AC011")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IMemoryProfiler
    {
        /// <summary>
        /// The dump memory data.
        /// </summary>
        /// <returns>
        /// The dump memory data result.
        /// </returns>
        [DispId(1)]
        int DumpMemoryData();
    }
}
