namespace Telerik.JustTrace.CommandServer
{
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using Telerik.JustTrace.CommandServer.Interop;

    /// <summary>
    /// The CommandServer interface.
    /// </summary>
    [Guid("D71D9B9F-95D0-4D2D-BAF2-D6E3974F53EA")]
    [ServiceContract]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISamplingCommandServer
    {
        /// <summary>
        /// The close sampling command server.
        /// </summary>
        /// <returns>
        /// The close sampling command server result.
        /// </returns>
        [OperationContract, DispId(1)]
        int CloseSamplingCommandServer();

        /// <summary>
        /// The config WCF sampling profiler relay.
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
        int ConfigWCFSamplingProfilerRelay(ISamplingProfiler profiler, int processId, int level, ref string endPoint);

        /// <summary>
        /// The enable sampling.
        /// </summary>
        [OperationContract, DispId(3)]
        int EnableSampling();

        /// <summary>
        /// The disable sampling.
        /// </summary>
        [DispId(4)]
        [OperationContract]
        int DisableSampling();

        /// <summary>
        /// The send profiled information.
        /// </summary>
        [OperationContract, DispId(5)]
        int SendProfiledInformation();

        /// <summary>
        /// The get sampling profiler snapshot.
        /// </summary>
        [OperationContract, DispId(6)]
        int GetSamplingProfilerSnapshot();
    }
}
