namespace Telerik.JustTrace.CommandServer.Interop
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The PerformanceProfiler interface.
    /// </summary>
    [Guid("D26E185A-1F71-4CBD-90D7-1D00EAD53AFF")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IPerformanceProfiler
    {
        /// <summary>
        /// The enable trace.
        /// </summary>
        /// <returns>
        /// The enable trace result.
        /// </returns>
        [DispId(1)]
        int EnableTrace();

        /// <summary>
        /// The disable trace.
        /// </summary>
        /// <returns>
        /// The disable trace result.
        /// </returns>
        [DispId(2)]
        int DisableTrace();

        /// <summary>
        /// The get snapshot.
        /// </summary>
        /// <returns>
        /// The get snapshot result.
        /// </returns>
        [DispId(3)]
        int GetSnapshot();
    }
}
