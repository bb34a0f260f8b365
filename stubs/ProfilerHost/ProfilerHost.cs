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
        public IList<string> Calls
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
            var processId = Process.GetCurrentProcess().Id;
            var profiler = new ProfilerHost();
            var server = Interaction.CreateObject("JustTrace.CommandServer");

            string prefix;
            Func<int> relay;
            var commands = new List<KeyValuePair<string, Func<int>>>();

            switch (kind)
            {
                case "tracing":
                    var tracing = (IPerformaceCommandServer)server;
                    prefix = "TracingCommandServer";
                    relay = () => tracing.ConfigWCFTracingProfilerRelay(profiler, processId, level, ref endPoint);
                    commands.Add(Command("EnableTrace", tracing.EnableTrace));
                    commands.Add(Command("GetTracingProfilerSnapshot", tracing.GetTracingProfilerSnapshot));
                    commands.Add(Command("DisableTrace", tracing.DisableTrace));
                    break;
                case "sampling":
                    var sampling = (ISamplingCommandServer)server;
                    prefix = "SamplingCommandServer";
                    relay = () => sampling.ConfigWCFSamplingProfilerRelay(profiler, processId, level, ref endPoint);
                    commands.Add(Command("EnableSampling", sampling.EnableSampling));
                    commands.Add(Command("SendProfiledInformation", sampling.SendProfiledInformation));
                    commands.Add(Command("GetSamplingProfilerSnapshot", sampling.GetSamplingProfilerSnapshot));
                    commands.Add(Command("DisableSampling", sampling.DisableSampling));
                    break;
                case "memory":
                    var memory = (IMemoryCommandServer)server;
                    prefix = "MemoryCommandServer";
                    relay = () => memory.ConfigWCFMemoryProfilerRelay(profiler, processId, level, ref endPoint);
                    commands.Add(Command("GetMemoryProfilerSnapshot", memory.GetMemoryProfilerSnapshot));
                    break;
                default:
                    Console.Error.WriteLine("unknown profiler kind: " + kind);
                    return 2;
            }

            // At level 1 the endpoint is known beforehand, so a client waits for its ready event.
            var readyEvent = level == 1
                ? new EventWaitHandle(false, EventResetMode.ManualReset, @"Global\" + prefix + endPoint)
                : null;

            var result = relay();
            Console.WriteLine("relay: {0} endpoint: {1}", result, endPoint);

            if (readyEvent != null)
            {
                Console.WriteLine("ready event set: {0}", readyEvent.WaitOne(0));
            }

            foreach (var command in commands)
            {
                var before = profiler.Calls.Count;
                var answer = command.Value();
                var caused = string.Join(", ", ((List<string>)profiler.Calls).GetRange(before, profiler.Calls.Count - before));
                Console.WriteLine("{0}: {1} profiler calls: {2}", command.Key, answer, caused);
            }

            return result;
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
