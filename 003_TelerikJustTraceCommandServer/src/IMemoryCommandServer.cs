namespace Telerik.JustTrace.CommandServer
{
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using Telerik.JustTrace.CommandServer.Interop;

    /// <summary>
    /// The CommandServer interface.
    /// </summary>
    [Guid("D71D9B9F-95D0-4D2D-BAF3-D6E3974F53EA")]
    [ServiceContract]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMemoryCommandServer
    {
        /// <summary>
        /// The close memory command server.
        /// </summary>
        /// <returns>
        /// The close memory command server result.
        /// </returns>
        [OperationContract, DispId(1)]
        int CloseMemoryCommandServer();

        /// <summary>
        /// The config WCF memory profiler relay.
        /// </summary>
        /// <param name="profiler">
        /// The profiler.
        /// </param>
        /// <param name="processId">
        /// The process ID.
        /// </param>
        /// <param name="level">
        /// The level.
        /// </param>
        /// <param name="endPoint">
        /// The end point.
        /// </param>
        [DispId(2)]
        int ConfigWCFMemoryProfilerRelay(IMemoryProfiler profiler, int processId, int level, ref string endPoint);

        /// <summary>
        /// The get memory profiler snapshot.
        /// </summary>
        [OperationContract]
        int GetMemoryProfilerSnapshot();
    }
}
