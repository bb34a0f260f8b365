// Stand-in for the profiler host program, which cannot be had here: it activates the command
// server by its ProgId as the COM client would, hands itself in as the profiler, and sends each
// command of one profiler kind through the server, printing what it got.
namespace Telerik.JustTrace.ProfilerHost
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using Microsoft.VisualBasic;
    using Telerik.JustTrace.CommandServer;
    using Telerik.JustTrace.CommandServer.Interop;

    /// <summary>
    /// A profiler that records each call it gets and answers 0 (S_OK).
    /// </summary>
    public class ProfilerHost : IPerformanceProfiler, ISamplingProfiler, IMemoryProfiler
    {
        private readonly List<string> calls = new List<string>();

        /// <summary>
        /// Gets the calls received, in order.
        /// </summary>
        public List<string> Calls
        {
            get { return this.calls; }
        }

        public int EnableTrace()
        {
            return this.Record("EnableTrace");
        }

        public int DisableTrace()
        {
            return this.Record("DisableTrace");
        }

        public int GetSnapshot()
        {
            return this.Record("GetSnapshot");
        }

        public int EnableSampling()
        {
            return this.Record("EnableSampling");
        }

        public int DisableSampling()
        {
            return this.Record("DisableSampling");
        }

        public int SendProfiledInformation()
        {
            return this.Record("SendProfiledInformation");
        }

        public int DumpMemoryData()
        {
            return this.Record("DumpMemoryData");
        }

        /// <summary>
        /// Usage: ProfilerHost.exe (tracing|sampling|memory) level endpoint
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: ProfilerHost.exe (tracing|sampling|memory) level endpoint");
                return 2;
            }

            var kind = args[0].ToLowerInvariant();
            var level = int.Parse(args[1]);
            var endPoint = args[2];
            var profiler = new ProfilerHost();
            var server = Interaction.CreateObject("JustTrace.CommandServer");

            // At level 1 the endpoint is known beforehand, so a client waits for its ready event.
            var readyEvent = level == 1
                ? new EventWaitHandle(false, EventResetMode.ManualReset, @"Global\" + ReadyEventPrefix(kind) + endPoint)
                : null;

            var result = profiler.Relay(server, kind, level, ref endPoint);
            Console.WriteLine("relay: {0} endpoint: {1}", result, endPoint);

            if (readyEvent != null)
            {
                Console.WriteLine("ready event set: {0}", readyEvent.WaitOne(0));
            }

            foreach (var command in Commands(server, kind))
            {
                var before = profiler.calls.Count;
                var answer = command.Value();
                var caused = string.Join(", ", profiler.calls.GetRange(before, profiler.calls.Count - before));
                Console.WriteLine("{0}: {1} profiler calls: {2}", command.Key, answer, caused);
            }

            return result;
        }

        /// <summary>
        /// Gets the prefix of the ready event's name that the server uses for a profiler kind.
        /// </summary>
        public static string ReadyEventPrefix(string kind)
        {
            switch (kind)
            {
                case "tracing":
                    return "TracingCommandServer";
                case "sampling":
                    return "SamplingCommandServer";
                case "memory":
                    return "MemoryCommandServer";
                default:
                    throw new ArgumentException("unknown profiler kind: " + kind, "kind");
            }
        }

        /// <summary>
        /// Gets each command of a profiler kind's interface, sent through <paramref name="server"/>.
        /// </summary>
        public static IList<KeyValuePair<string, Func<int>>> Commands(object server, string kind)
        {
            var commands = new List<KeyValuePair<string, Func<int>>>();

            switch (kind)
            {
                case "tracing":
                    var tracing = (IPerformaceCommandServer)server;
                    commands.Add(Command("EnableTrace", tracing.EnableTrace));
                    commands.Add(Command("GetTracingProfilerSnapshot", tracing.GetTracingProfilerSnapshot));
                    commands.Add(Command("DisableTrace", tracing.DisableTrace));
                    break;
                case "sampling":
                    var sampling = (ISamplingCommandServer)server;
                    commands.Add(Command("EnableSampling", sampling.EnableSampling));
                    commands.Add(Command("SendProfiledInformation", sampling.SendProfiledInformation));
                    commands.Add(Command("GetSamplingProfilerSnapshot", sampling.GetSamplingProfilerSnapshot));
                    commands.Add(Command("DisableSampling", sampling.DisableSampling));
                    break;
                case "memory":
                    commands.Add(Command("GetMemoryProfilerSnapshot", ((IMemoryCommandServer)server).GetMemoryProfilerSnapshot));
                    break;
                default:
                    throw new ArgumentException("unknown profiler kind: " + kind, "kind");
            }

            return commands;
        }

        /// <summary>
        /// Hands this profiler to <paramref name="server"/> through the kind's ConfigWCF...ProfilerRelay,
        /// with this process as the profilee.
        /// </summary>
        public int Relay(object server, string kind, int level, ref string endPoint)
        {
            var processId = Process.GetCurrentProcess().Id;

            switch (kind)
            {
                case "tracing":
                    return ((IPerformaceCommandServer)server).ConfigWCFTracingProfilerRelay(this, processId, level, ref endPoint);
                case "sampling":
                    return ((ISamplingCommandServer)server).ConfigWCFSamplingProfilerRelay(this, processId, level, ref endPoint);
                case "memory":
                    return ((IMemoryCommandServer)server).ConfigWCFMemoryProfilerRelay(this, processId, level, ref endPoint);
                default:
                    throw new ArgumentException("unknown profiler kind: " + kind, "kind");
            }
        }

        private static KeyValuePair<string, Func<int>> Command(string name, Func<int> command)
        {
            return new KeyValuePair<string, Func<int>>(name, command);
        }

        private int Record(string call)
        {
            this.calls.Add(call);
            return 0;
        }
    }
}
