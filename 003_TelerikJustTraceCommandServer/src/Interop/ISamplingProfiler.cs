using System.Runtime.InteropServices;

namespace Telerik.JustTrace.CommandServer.Interop
{
    /// <summary>
    /// The SamplingProfiler interface.
    /// </summary>
    [ComImport, ComVisible(true), Guid("9B67057F-0283-4AC4-86FC-6944C8173C61"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ISamplingProfiler
    {
        /// <summary>
        /// The enable sampling.
        /// </summary>
        /// <returns>
        /// The enable sampling result.
        /// </returns>
        [DispId(1)]
        int EnableSampling();

        /// <summary>
        /// The disable sampling.
        /// </summary>
        /// <returns>
        /// The disable sampling result.
        /// </returns>
        [DispId(2)]
        int DisableSampling();

        /// <summary>
        /// The send profiled information.
        /// </summary>
        /// <returns>
        /// The send profiled information result.
        /// </returns>
        [DispId(3)]
        int SendProfiledInformation();

        /// <summary>
        /// The get snapshot.
        /// </summary>
        /// <returns>
        /// The get snapshot result.
        /// </returns>
        [DispId(4)]
        int GetSnapshot();
    }
}
