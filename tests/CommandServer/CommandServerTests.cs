/*
 * Tests the COM command server in four ways. It runs the server executable under mono with /reg
 * and /unreg and checks the registry keys. It drives the ProfilerHost program end to end and calls
 * the relay methods in process for each profiler kind at levels 1 and 2. It also checks that the
 * close methods and the profilee's exit set the wait event the server keeps in AppDomain data. The
 * registry test writes under HKEY_CLASSES_ROOT, and the ready events are named in the Global\
 * namespace.
 */
namespace Telerik.Tests.CommandServer
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using Microsoft.Win32;
    using Telerik.JustTrace.CommandServer;
    using Telerik.JustTrace.ProfilerHost;
    using Xunit;

    public class CommandServerTests
    {
        private const string ClassId = "{8A684259-AD8E-4C84-B319-00EF337879FF}";

        private const string ProgId = "JustTrace.CommandServer";

        /// <summary>
        /// /reg is expected to write this path under LocalServer32.
        /// </summary>
        private static readonly string ServerPath = typeof(WCFCommandServer).Assembly.Location;

        /// <summary>
        /// Read by reflection from a private static field of the server's Program type, so the
        /// tests store the event under the same AppDomain data key the server reads.
        /// </summary>
        private static readonly string AutoResetEventKey = (string)typeof(WCFCommandServer).Assembly
            .GetType("Telerik.JustTrace.CommandServer.Program")
            .GetField("AutoResetEventKey", BindingFlags.NonPublic | BindingFlags.Static)
            .GetValue(null);

        [Fact]
        public void RegWritesAndUnregRemovesTheComKeys()
        {
            // Built from the assembly's Guid attribute in braces and upper case, the form the
            // TypeLib key is checked in.
            var typeLibKey = @"TypeLib\" + new Guid(typeof(WCFCommandServer).Assembly.GetCustomAttributes(false).OfType<System.Runtime.InteropServices.GuidAttribute>().Single().Value).ToString("B").ToUpper();

            // Item1 of Mono's result is the exit code.
            Assert.Equal(0, Mono(ServerPath, "/reg").Item1);

            Assert.Equal(ProgId, Registry.ClassesRoot.OpenSubKey(@"CLSID\" + ClassId + @"\ProgId").GetValue(null));
            Assert.Equal(ServerPath, Registry.ClassesRoot.OpenSubKey(@"CLSID\" + ClassId + @"\LocalServer32").GetValue(null));
            Assert.Equal(ClassId, Registry.ClassesRoot.OpenSubKey(ProgId + @"\CLSID").GetValue(null));
            Assert.NotNull(Registry.ClassesRoot.OpenSubKey(typeLibKey + @"\1.0"));

            Assert.Equal(0, Mono(ServerPath, "/unreg").Item1);

            Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + ClassId));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(ProgId));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(typeLibKey));
        }

        [Fact]
        public void StandInProfilerRelaysItsCommandsThroughTheServer()
        {
            var profilerHost = typeof(ProfilerHost).Assembly.Location;
            // Level 2 with a given endpoint: the output shows the server replaced it with a
            // GUID-based one, and also prints a line naming the endpoint that was given.
            var result = Mono(profilerHost, "sampling 2 net.pipe://localhost/JustTrace/demo");

            Assert.Equal(0, result.Item1);
            Assert.Matches(@"relay: 0 endpoint: net\.pipe://localhost/JustTrace/[0-9a-f-]{36}", result.Item2);
            Assert.Contains("EnableSampling: 0 profiler calls: EnableSampling", result.Item2);
            Assert.Contains("SendProfiledInformation: 0 profiler calls: SendProfiledInformation", result.Item2);
            // GetSamplingProfilerSnapshot reaches the profiler as a GetSnapshot call.
            Assert.Contains("GetSamplingProfilerSnapshot: 0 profiler calls: GetSnapshot", result.Item2);
            Assert.Contains("DisableSampling: 0 profiler calls: DisableSampling", result.Item2);
            Assert.Contains("ISamplingCommandServer.ConfigWCFRelay net.pipe://localhost/JustTrace/demo", result.Item2);
        }

        [Theory]
        [InlineData("tracing")]
        [InlineData("sampling")]
        [InlineData("memory")]
        public void RelayOpensTheEndpointAndPassesEachCommandToTheProfiler(string kind)
        {
            var profiler = new ProfilerHost();
            var endPoint = "net.pipe://localhost/JustTrace/" + Guid.NewGuid();
            var given = endPoint;

            // Created before the relay so WaitOne(0) can see that the level 1 relay set it; the
            // name is the kind's prefix followed by the endpoint.
            using (var readyEvent = new EventWaitHandle(false, EventResetMode.ManualReset, @"Global\" + ProfilerHost.ReadyEventPrefix(kind) + endPoint))
            {
                var server = new WCFCommandServer();

                Assert.Equal(0, profiler.Relay(server, kind, 1, ref endPoint));
                // At level 1 the given endpoint is kept unchanged.
                Assert.Equal(given, endPoint);
                Assert.True(readyEvent.WaitOne(0));

                // Commands go both through the server and through a WCFCommandService. Every
                // command answers 0 and causes exactly one profiler call, so the call count equals
                // the command count.
                var commands = ProfilerHost.Commands(server, kind).Concat(ProfilerHost.Commands(new WCFCommandService(), kind)).ToList();
                Assert.All(commands, command => Assert.Equal(0, command.Value()));
                Assert.Equal(commands.Count, profiler.Calls.Count);
            }

            // At level 2 the server picks a fresh endpoint: the fixed pipe prefix followed by a
            // 36-character GUID.
            Assert.Equal(0, profiler.Relay(new WCFCommandServer(), kind, 2, ref endPoint));
            Assert.NotEqual(given, endPoint);
            Assert.Matches("^net.pipe://localhost/JustTrace/[0-9a-f-]{36}$", endPoint);
        }

        [Fact]
        public void MalformedEndpointAnswersOneAndAMissingProcessThrows()
        {
            IPerformaceCommandServer server = new WCFCommandServer();
            var endPoint = "not an endpoint";

            // An endpoint that is not a URI makes the level 1 relay answer 1. At level 2 a process
            // id with no running process makes the call throw.
            Assert.Equal(1, server.ConfigWCFTracingProfilerRelay(new ProfilerHost(), Process.GetCurrentProcess().Id, 1, ref endPoint));
            Assert.ThrowsAny<Exception>(() => server.ConfigWCFTracingProfilerRelay(new ProfilerHost(), int.MaxValue, 2, ref endPoint));
        }

        [Fact]
        public void CloseAndTheProfileeExitSignalTheWaitEvent()
        {
            var server = new WCFCommandServer();

            try
            {
                // With no wait event stored, a close call answers 1.
                AppDomain.CurrentDomain.SetData(AutoResetEventKey, null);
                Assert.Equal(1, server.CloseSamplingCommandServer());

                var waitEvent = new AutoResetEvent(false);
                AppDomain.CurrentDomain.SetData(AutoResetEventKey, waitEvent);

                // With an event stored, closing answers 0 and sets it, so WaitOne(0) sees it at
                // once.
                Assert.Equal(0, server.ClosePerformaceCommandServer());
                Assert.True(waitEvent.WaitOne(0));

                // A short-lived child process serves as the profilee. After it exits the server
                // sets the event again, which the test waits up to 15 seconds to see.
                using (var profilee = Process.Start(new ProcessStartInfo("sleep", "1") { UseShellExecute = false }))
                {
                    var endPoint = string.Empty;
                    IMemoryCommandServer memoryServer = server;
                    Assert.Equal(0, memoryServer.ConfigWCFMemoryProfilerRelay(new ProfilerHost(), profilee.Id, 2, ref endPoint));
                    Assert.True(waitEvent.WaitOne(TimeSpan.FromSeconds(15)));
                }
            }
            finally
            {
                // Clears the slot so the event does not reach other tests.
                AppDomain.CurrentDomain.SetData(AutoResetEventKey, null);
            }
        }

        /// <summary>
        /// Runs a program under mono and returns its exit code and standard output. The output is
        /// read to the end before WaitForExit so a full pipe cannot hold the child.
        /// </summary>
        private static Tuple<int, string> Mono(string program, string arguments)
        {
            var start = new ProcessStartInfo("mono", "\"" + program + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };

            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                return Tuple.Create(process.ExitCode, output);
            }
        }
    }
}
