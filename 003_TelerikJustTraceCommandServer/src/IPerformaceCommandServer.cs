namespace Telerik.JustTrace.CommandServer
{
    using System.Runtime.InteropServices;
    using System.ServiceModel;

    using Telerik.JustTrace.CommandServer.Interop;

    /// <summary>
    /// Dual COM interface that is also served over WCF named pipes. ConfigWCFTracingProfilerRelay
    /// has no OperationContract, so only COM clients can call it. The other methods are reachable
    /// both ways. Late-bound COM callers bind by dispatch ID, so changing the DispId values breaks
    /// them.
    /// </summary>
    [ServiceContract]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("D71D9B9F-95D0-4D2D-BAF1-D6E3974F53EA")]
    public interface IPerformaceCommandServer
    {
        /// <summary>
        /// The close performace command server.
        /// </summary>
        /// <returns>
        /// The close performace command server result.
        /// </returns>
        [OperationContract, DispId(1)]
        int ClosePerformaceCommandServer();

        /// <summary>
        /// The config WCF tracing profiler relay.
        /// </summary>
        /// <param name="profiler">
        /// The profiler.
        /// </param>
        /// <param name="processId">
        /// The process id.
        /// </param>
        /// <param name="level">
        /// The level.
        /// </param>
        /// <param name="endPoint">
        /// The end point.
        /// </param>
        [DispId(2)]
        int ConfigWCFTracingProfilerRelay(IPerformanceProfiler profiler, int processId, int level, ref string endPoint);

        /// <summary>
        /// The enable trace.
        /// </summary>
        /// <returns>
        /// </returns>
        [OperationContract, DispId(3)]
        int EnableTrace();

        /// <summary>
        /// The disable trace.
        /// </summary>
        /// <returns>
        /// </returns>
        [OperationContract, DispId(4)]
        int DisableTrace();

        /// <summary>
        /// The get tracing profiler snapshot.
        /// </summary>
        [OperationContract, DispId(5)]
        int GetTracingProfilerSnapshot();
    }
}
