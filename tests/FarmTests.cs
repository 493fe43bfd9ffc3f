/*
 * Exercises the library's farm calls against the FarmServer run by the shared Host, and checks
 * both the answers and the URLs recorded in FarmHosts.Requests, last one last. A render-mode list
 * is expected to follow three requests: a code fetched with the client token, then a login at the
 * path that matches FarmServer.AccountType, then the list itself, sent with the returned
 * X-Auth-Token. Plan and catalogue values come from the server's data files, so the expected names
 * and numbers here follow those files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Farm;
using fendeLin;
using fendeLin.maxScripts;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The farm jobs of the library: sign-in, render modes, adverts, the plugin catalogue and the
    /// optimisation plans, on the farm stand-in.
    /// </summary>
    [Collection("host")]
    public class FarmTests
    {
        private readonly Host host;

        public FarmTests(Host host)
        {
            this.host = host;
            // xUnit builds a new instance for each test, so every test starts on this scene, whose
            // 3ds Max 2022 decides which catalogue entries count as current.
            host.Scene(SceneTests.OpenScene("V_Ray_5__update_2"));
        }

        [Fact]
        public void SpeedModesThroughEitherSignIn()
        {
            // FarmServer now issues codes marked subAccount and accepts them only at the /sub
            // login path, so a successful list needs the library to sign in there.
            host.Farm.AccountType = "subAccount";
            List<SpeedDataItem> modes = ClientHandler.GetSpeedMode();
            Assert.Equal(new[] { "普通模式", "加速模式" }, modes.Select(m => m.name));
            // Count - 2 is the login, since the render-mode list is the last request recorded.
            Assert.EndsWith("/xmax-console/user/login/sub", FarmHosts.Requests[FarmHosts.Requests.Count - 2]);

            host.Farm.AccountType = "parentAccount";
            // Switching back must make the library sign in again at the parent path: the last
            // three requests are expected to be code, login and list. The first mode's queue of 12
            // comes from render-modes.json.
            Assert.Equal(12, ClientHandler.GetSpeedMode()[0].queue);
            Assert.EndsWith("/xmax-console/user/login", FarmHosts.Requests[FarmHosts.Requests.Count - 2]);
            Assert.StartsWith("https://bs.cloudfarm.example/bs/user/get/code", FarmHosts.Requests[FarmHosts.Requests.Count - 3]);
        }

        [Fact]
        public void SpeedModesNeedTheWholeClientToken()
        {
            // FarmServer answers the code request for an empty token with an error and no code, so
            // sign-in fails and null is expected.
            host.Settings("token", "");
            try
            {
                Assert.Null(ClientHandler.GetSpeedMode());
                // Any non-empty token is enough for the server to issue a code.
                host.Settings("token", "bG9jYWw=");
                Assert.NotNull(ClientHandler.GetSpeedMode());
            }
            finally
            {
                // Puts back the token value that was set before this test ran.
                host.Settings("token", "local-client-token");
            }
        }

        [Fact]
        public void AdvertImageLinkAndJump()
        {
            // Both links carry brand 0, the brand the host runs under, because FarmServer builds
            // them from the brand query value.
            Assert.Equal("https://static.cloudfarm.example/advert/brand0.png", ClientHandler.GetADUrl());
            Assert.Equal("https://www.cloudfarm.example/promotion?brand=0", ClientHandler.GetADJumpUrl());

            ClientHandler.JumpUrl();

            // JumpUrl is expected to open the jump link through a HiddenDOSCommand start call,
            // with the quotes escaped inside the MAXScript string.
            Assert.Contains("HiddenDOSCommand(\"start \\\"\\\" \\\"https://www.cloudfarm.example/promotion?brand=0\\\"\")", host.Scripts());
        }

        [Fact]
        public void CatalogueOfTheRunningMaxVersion()
        {
            // The two rows match the two Max versions asked for below. The empty version lists the
            // scene's 3ds Max 2022 plugins, one name|comma-separated versions per CRLF line; 3ds
            // Max 2020 has a single entry.
            Assert.Equal(2, ClientHandler.GetPluginsCache().rows.Count);
            Assert.Equal("VRay|5.1.3,6.0.1,4.3\r\nForest Pack|7.4,8.0\r\nCoronaRenderer|8,9.2\r\n", ClientHandler.GetSoftwareList(""));
            Assert.Equal("VRay|4.3\r\n", ClientHandler.GetSoftwareList("3ds Max 2020"));
        }

        [Fact]
        public void ScenePluginsMatchTheCatalogue()
        {
            var scene = SceneTests.OpenScene("V_Ray_5__update_2");
            // Scene plugins are matched to the 2022 catalogue without regard to case. 5.1.2 takes
            // the nearest cloud version, 5.1.3. The * takes the highest, 8.0, and keeps the
            // scene's lower-case name. RailClone has no catalogue entry and is dropped.
            scene["getLocalFilePlugin()"] = "VRay|5.1.2\r\nforest pack|*\r\nRailClone|4.0";
            host.Scene(scene);

            List<PluginInfo> plugins = PluginMatch.GetFileMatchPluginInfo();

            Assert.Equal(new[] { "VRay 5.1.3", "forest pack 8.0" }, plugins.Select(p => p.name + " " + p.version));
            // Matching is also expected to run the plugin-match script on the host.
            Assert.Contains("stand-in for pluginsmatch.mse", host.Scripts());
        }

        [Fact]
        public void PlansAreReadWithTheirScript()
        {
            Assert.Contains("VRay 高清优化", ClientHandler.GetCGCache());
            string script = Path.Combine(host.InstallDir, "scripts", "3dsmax", "optimizationPlan.mse");
            // Moving optimizationPlan.mse aside makes InitReadVipScheme fail. It is moved back in
            // finally so the other plan tests still find it.
            File.Move(script, script + ".off");
            try
            {
                Assert.False(VipScheme.InitReadVipScheme(0));
            }
            finally
            {
                File.Move(script + ".off", script);
            }

            Assert.True(VipScheme.InitReadVipScheme(0));
            Assert.Contains("stand-in for optimizationPlan.mse", host.Scripts());
            Assert.Equal(new[] { "VRay 高清优化", "贴图统一" }, VipScheme.GetAllPlanNames());
            // Arguments 0 and 1 load different plan lists, and the second read replaces the names
            // of the first.
            Assert.True(VipScheme.InitReadVipScheme(1));
            Assert.Equal(new[] { "Corona 限时" }, VipScheme.GetAllPlanNames());
        }

        [Fact]
        public void PlanLimitsAndParams()
        {
            // Values are expected as stored in schemes.json. A plan without a value gives 0 or -1,
            // and an unknown name gives scheme id 0.
            Assert.True(VipScheme.InitReadVipScheme(0));

            Assert.Equal(8300000, VipScheme.GetParamsWHLimition("VRay 高清优化"));
            Assert.Equal(0, VipScheme.GetParamsWHLimition("Corona 限时"));
            Assert.Equal(0.5f, VipScheme.GetParamsVRayPhotonProportion("VRay 高清优化"));
            Assert.Equal(-1f, VipScheme.GetParamsVRayPhotonProportion("贴图统一"));
            Assert.Equal(13, VipScheme.GetParamsSchemeID("Corona 限时"));
            Assert.Equal(0, VipScheme.GetParamsSchemeID("no such plan"));
            Assert.Equal(3, VipScheme.GetParamsSpeedRateLimition("Corona 限时"));
            CoronaLimitObject limits = VipScheme.GetParamsCoronaRenderLimition("Corona 限时");
            Assert.Equal(new[] { 30f, 1.5f, 3.5f }, new[] { limits.iterations, limits.renderTime, limits.noiseExtreme });

            VipScheme.ExcuteParamsByName("贴图统一");

            // In the expected MAXScript, each backslash of the lut path is doubled and each quote
            // has a backslash before it, so the path survives inside the script string. The
            // setting's fields are joined by commas and end with |.
            Assert.Contains("vipSc = setVIPParamSetting(); vipSc.executeUserSelect \"lutFile,1,D:\\\\luts\\\\\\\"warm\\\".cube,null,15,1|\"", host.Scripts());
        }

        [Fact]
        public void DevConfigSendsGatewayRequestsToTheDevHost()
        {
            // A bsconfig file holding dev in the install folder is written first, then thirdKey(0)
            // is called before the request so the library picks the file up.
            File.WriteAllText(Path.Combine(host.InstallDir, "bsconfig"), "dev");
            try
            {
                ClientHandler.thirdKey(0);
                Assert.NotNull(ClientHandler.GetSpeedMode());
            }
            finally
            {
                File.Delete(Path.Combine(host.InstallDir, "bsconfig"));
            }

            // The last recorded request, the render-mode list for brand 0, is expected on the dev
            // gateway host over plain http.
            Assert.StartsWith("http://dev-gw.cloudfarm.example/xmax-console/plugin/panel/render/mode/list/front?brand=0", FarmHosts.Requests.Last());
        }
    }
}
