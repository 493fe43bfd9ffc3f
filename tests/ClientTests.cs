/*
 * Drives the library's client calls against client processes and a settings store held by the
 * shared Host, and checks what comes back or what the client wrote to disk. xUnit gives no order
 * between tests, and the other classes in the host collection read the same state. So every test
 * that changes a host setting or the brand puts it back in a finally block. Brand 0 is the
 * standing setup; brand 1 is switched on only for a moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using fendeLin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The client jobs of the library, against the client replacement.
    /// </summary>
    [Collection("host")]
    public class ClientTests
    {
        /// <summary>
        /// Injected by xUnit as the collection's fixture, so one instance serves every class in the
        /// host collection and a change made here is seen by them.
        /// </summary>
        private readonly Host host;

        public ClientTests(Host host)
        {
            this.host = host;
        }

        [Fact]
        public void ThirdKeyReadsTheClientSettingsOfEitherBrand()
        {
            // Brand 0 is selected before reading, so the three getters answer for the host's own
            // install folder, with the cache expected at cache/CGCache beneath it.
            ClientHandler.thirdKey(0);
            Assert.Equal(host.InstallDir, ClientHandler.GetInstallDir());
            Assert.Equal("zh-CN", ClientHandler.GetLanguage());
            Assert.Equal(Path.Combine(host.InstallDir, "cache", "CGCache"), ClientHandler.GetCGCachePath());

            // Mono keeps a registry key as it first read it, so brand 1 always installs here.
            string brandDir = Path.Combine(Path.GetTempPath(), "client-brand1");
            // A brand-1 client has to be running at brandDir before the switch, because CallClient
            // below is expected to get an answer containing ResultDirType from it.
            var brandClient = Host.StartClient(1, brandDir);
            try
            {
                ClientHandler.thirdKey(1);
                Assert.Equal(brandDir, ClientHandler.GetInstallDir());
                Assert.Contains("ResultDirType", ClientHandler.CallClient());
            }
            finally
            {
                // The brand-1 client is killed and brand 0 restored even when an assert fails;
                // SubmitJobFailsWhenNoClientListens depends on no brand-1 client being left
                // running.
                brandClient.Kill();
                ClientHandler.thirdKey(0);
            }
        }

        [Fact]
        public void SubmitJobIsStoredByTheClient()
        {
            // The job text holds non-ASCII characters, so the string compare below also checks
            // that the text keeps its encoding on the way to the client's jobs folder.
            Assert.True(ClientHandler.SubmitJob("{\"name\":\"大厅.max\"}"));

            // Assert.Single fails if an earlier job file is still there, which is why the file is
            // deleted once checked.
            string job = Assert.Single(Directory.GetFiles(Path.Combine(host.InstallDir, "jobs")));
            Assert.Equal("{\"name\":\"大厅.max\"}", File.ReadAllText(job));
            File.Delete(job);
        }

        [Fact]
        public void SubmitJobFailsWhenNoClientListens()
        {
            // Brand 1 is chosen while no brand-1 client runs, so SubmitJob is expected to return
            // false rather than throw.
            ClientHandler.thirdKey(1);
            try
            {
                Assert.False(ClientHandler.SubmitJob("{}"));
            }
            finally
            {
                ClientHandler.thirdKey(0);
            }
        }

        [Fact]
        public void DefaultRendererComesFromTheClientThenFromTheScene()
        {
            host.Scene(SceneTests.OpenScene("V_Ray_5__update_2"));
            host.Settings("CustomProjectEn", 1);
            // Entries are split by | and each holds a software: and a defRenderer: field.
            host.Settings("ProjectManager", "software:3ds Max 2020,defRenderer:vray|software:3ds Max 2022,defRenderer:corona");
            try
            {
                // With no version given, the scene's 3ds Max 2022 picks the second entry and 2 is
                // expected; naming 3ds Max 2020 picks the first and gives 1.
                Assert.Equal(2, ClientHandler.GetDefRenderer(""));
                Assert.Equal(1, ClientHandler.GetDefRenderer("3ds Max 2020"));
            }
            finally
            {
                host.Settings("CustomProjectEn", 0);
            }
            // With custom projects off, the answer comes from the scene's renderer instead: 1, 0
            // and 2 for the three scenes below.
            Assert.Equal(1, ClientHandler.GetDefRenderer(""));
            host.Scene(SceneTests.OpenScene("V_Ray_GPU_5"));
            Assert.Equal(0, ClientHandler.GetDefRenderer(""));
            host.Scene(SceneTests.OpenScene("Corona_8"));
            Assert.Equal(2, ClientHandler.GetDefRenderer(""));
        }

        [Fact]
        public void CustomProjectPluginsOfTheMaxVersion()
        {
            // Two Max versions are listed; only the 2022 entry should come back, and only while
            // CustomProjectEn is 1.
            host.Settings("ProjectManager2", "{\"environment\":[{\"software\":\"3ds Max 2021\",\"plugins\":[{\"name\":\"Forest\",\"version\":\"7.1\"}]},{\"software\":\"3ds Max 2022\",\"plugins\":[{\"name\":\"VRay\",\"version\":\"5.1\"}]}]}");
            Assert.Empty(ClientHandler.GetCustomProjectManage("3ds Max 2022"));

            host.Settings("CustomProjectEn", 1);
            try
            {
                PluginInfo plugin = Assert.Single(ClientHandler.GetCustomProjectManage("3ds Max 2022"));
                // A plugin taken straight from the client settings is expected to have
                // originalVersion equal to version.
                Assert.Equal(new[] { "VRay", "5.1", "5.1" }, new[] { plugin.name, plugin.version, plugin.originalVersion });
            }
            finally
            {
                host.Settings("CustomProjectEn", 0);
            }
        }

        [Fact]
        public void FileSizeLimitOfAPlanOrThePanel()
        {
            string big = Path.GetTempFileName();
            using (var stream = File.OpenWrite(big))
            {
                // 3L << 30 is 3,221,225,472 bytes, three units of 1 << 30.
                stream.SetLength(3L << 30);
            }
            // Maps scheme ids to limits. The asserts expect 4 to pass the 3-unit file and 2 to
            // fail it, so limits compare against the size in units of 1 << 30 bytes. A limit of 0
            // fails, an explicit fourth argument of 4 passes, and an id missing from the map
            // passes.
            host.Settings("schemes", new Dictionary<string, int> { ["7"] = 4, ["8"] = 2, ["9"] = 0 });
            try
            {
                Assert.True(ClientHandler.GetFileSizeLimit(big, "7"));
                Assert.False(ClientHandler.GetFileSizeLimit(big, "8"));
                Assert.False(ClientHandler.GetFileSizeLimit(big, "9"));
                Assert.True(ClientHandler.GetFileSizeLimit(big, "9", 4));
                Assert.True(ClientHandler.GetFileSizeLimit(big, "unknown"));
            }
            finally
            {
                File.Delete(big);
            }
        }

        [Fact]
        public void LogEntryWritesTheDayFile()
        {
            // The Guid makes the line unique, so an entry left in the same day file by an earlier
            // run cannot satisfy the Contains below.
            string line = "日志 check " + Guid.NewGuid();
            LogEntry.WriteInfo(line);
            // Year, month and day go into the file name without zero padding.
            string day = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "_fendeLin.txt";

            // ProgramData is read from the environment, so the test needs that variable set where
            // it runs.
            string log = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), "CUDATEC", "RC", "VELTATIA", day));
            Assert.Contains("Max XGT Log Entry : ", log);
            Assert.Contains(line + "\n\r", log);
        }
    }
}
