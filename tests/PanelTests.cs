/*
 * Checks the camera row model and CommonUtils without any window. CameraItem's property rules are
 * traced through its PropertyChanged events, and the helpers checked read the plans, the cloud
 * catalogue, the client settings and the clock. The shared Host supplies scene and settings, and
 * any test that changes a setting restores it in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using fendeLin;
using VELTATIA.model;
using VELTATIA.Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The panel's classes that need no window: the camera row's rules and CommonUtils.
    /// </summary>
    [Collection("host")]
    public class PanelTests
    {
        private readonly Host host;

        public PanelTests(Host host)
        {
            this.host = host;
            // Each test gets a fresh instance, so every test starts on this scene and its 3ds Max
            // 2022 version.
            host.Scene(SceneTests.OpenScene("V_Ray_5__update_2"));
        }

        /// <summary>
        /// Width and height are set in the initializer, before the handler is attached, so those
        /// two sets are never recorded in changed.
        /// </summary>
        private static CameraItem Camera(int width, int height, List<string> changed)
        {
            var camera = new CameraItem { width = width, height = height };
            camera.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            return camera;
        }

        [Fact]
        public void CameraSizeIsClampedAndFollowsTheLock()
        {
            var changed = new List<string>();
            CameraItem camera = Camera(1920, 1080, changed);
            // Sizes are clamped on set: 40000 becomes 32768 and 0 becomes 1.
            camera.width = 40000;
            camera.height = 0;
            Assert.Equal(new[] { 32768, 1 }, new[] { camera.width, camera.height });

            camera.width = 1920;
            camera.height = 1080;
            // Locking records the ratio rounded to three places: 1920 / 1080 = 1.7777… is kept as
            // 1.778.
            camera.isLock = true;
            Assert.Equal(1.778f, camera.aspect);
            changed.Clear();
            // With the lock on, setting width recomputes height from the rounded ratio: 1000 /
            // 1.778 = 562.4, so 562. The events come width first, then height.
            camera.width = 1000;

            Assert.Equal(562, camera.height);
            Assert.Equal(new[] { "width", "height" }, changed);
        }

        [Fact]
        public void PanoramaKeepsTwoToOneAndShowsTheLock()
        {
            var changed = new List<string>();
            CameraItem camera = Camera(3001, 1000, changed);
            camera.LockImagePath = PublicParam.unlockPanoramaImagepath;
            Assert.False(camera.isLock);

            // Turning panorama on is expected to force 2:1 and show the lock: 3001 × 1000 becomes
            // 3000 × 1500, and the lock image switches.
            camera.panorama = 1;
            Assert.Equal(new[] { 3000, 1500 }, new[] { camera.width, camera.height });
            Assert.Equal(PublicParam.lockPanoramaImagepath, camera.LockImagePath);
            // Under panorama, setting height drives width: 900 gives 1800.
            camera.height = 900;
            Assert.Equal(1800, camera.width);
            Assert.Contains("width", changed);

            camera.panorama = 0;
            Assert.Equal(PublicParam.unlockPanoramaImagepath, camera.LockImagePath);
        }

        [Fact]
        public void PhotonModeTextComesFromTheFileNames()
        {
            var changed = new List<string>();
            CameraItem camera = Camera(800, 600, changed);
            // With no map files set, mode 1 shows LCName and raises change events for both the
            // mode and its text.
            camera.photonMode = 1;
            Assert.Equal(PublicParam.LCName, camera.photonModeString);
            Assert.Contains("photonMode", changed);
            Assert.Contains("photonModeString", changed);

            camera = Camera(800, 600, changed);
            // Once both map paths are set, mode 1 shows their file names without folders, joined
            // by ;.
            camera.irradiance = @"C:\gi\hall.vrmap";
            camera.lightCache = @"C:\gi\hall.vrlmap";
            camera.photonMode = 1;
            Assert.Equal("hall.vrmap;hall.vrlmap", camera.photonModeString);

            // Modes 0 and 2 show their fixed names even though the map paths are set.
            camera.photonMode = 0;
            Assert.Equal(PublicParam.JPName, camera.photonModeString);
            camera.photonMode = 2;
            Assert.Equal(PublicParam.BFName, camera.photonModeString);
        }

        [Fact]
        public void SchemeLimitShrinksInFiftyPixelSteps()
        {
            // Plans must be loaded first; the limits used here are those of plan list 0.
            Assert.True(fendeLin.maxScripts.VipScheme.InitReadVipScheme(0));

            // A plan that gives no answer here, and a size already within the limit (3000 × 2000 =
            // 6,000,000 ≤ 8,300,000), both yield null.
            Assert.Null(CommonUtils.SchemeLimitWithAndHeight(4000, 3000, "贴图统一"));
            Assert.Null(CommonUtils.SchemeLimitWithAndHeight(3000, 2000, "VRay 高清优化"));
            // 4000 × 3000 = 12,000,000 is over 8,300,000. The expected pair fits height dropping
            // by 50 from 3000, with width at height × 4/3 truncated. At 2500 the pair 3333 × 2500
            // makes 8,332,500, still over; at 2450, 3266 × 2450 makes 8,001,700, the first under.
            Assert.Equal(new[] { 3266, 2450 }, CommonUtils.SchemeLimitWithAndHeight(4000, 3000, "VRay 高清优化"));
        }

        [Fact]
        public void CloudPluginsOneEntryEachWithSortedVersions()
        {
            Dictionary<string, List<PluginInfo>> plugins = CommonUtils.CloudPluginDict();

            // Keys keep catalogue order. The catalogue's 5.1.3,6.0.1,4.3 are expected sorted as
            // versions, and every entry carries the plugin name.
            Assert.Equal(new[] { "VRay", "Forest Pack", "CoronaRenderer" }, plugins.Keys);
            Assert.Equal(new[] { "4.3", "5.1.3", "6.0.1" }, plugins["VRay"].Select(p => p.version));
            Assert.All(plugins["VRay"], p => Assert.Equal("VRay", p.name));
        }

        [Fact]
        public void RendererTypeTakesTheClientDefaultOfThisMaxVersion()
        {
            // With custom projects on, the client entry for the scene's 3ds Max 2022 decides: its
            // defRenderer is expected as type 2, the code GetDefRenderer gives for it.
            host.Settings("CustomProjectEn", 1);
            host.Settings("ProjectManager", "software:3ds Max 2022,defRenderer:corona");
            try
            {
                Assert.Equal(2, CommonUtils.CurrentRendererType());
            }
            finally
            {
                host.Settings("CustomProjectEn", 0);
            }
        }

        [Fact]
        public void MillisecondsSinceTheEpochDoNotFollowTheTimeZone()
        {
            string zone = Environment.GetEnvironmentVariable("TZ");
            // On Unix, .NET takes the local zone from TZ. ClearCachedData drops the cached zone so
            // the change takes effect.
            Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // The UTC reference is read after the call, so a reading that ignores the zone
                // lies between 1000 ms before it and equal to it. An offset by the zone's eight
                // hours would fall far outside.
                Assert.InRange(CommonUtils.GetCurrentMillisSecond() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -1000, 0);
            }
            finally
            {
                // Setting the saved value back, null included, restores or removes TZ for the
                // later tests.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void EmptyPluginTextAndFileNameAreEmpty()
        {
            // Empty or null plugin lists give empty text. One plugin is expected as the Max
            // version, |, then name:version with a closing ;.
            Assert.Equal("", CommonUtils.ClientPluginSetting("3ds Max 2022", new List<PluginInfo>()));
            Assert.Equal("", CommonUtils.MaxFilePluginSetting("3ds Max 2022", null));
            Assert.Equal("3ds Max 2022|VRay:5.1.3;", CommonUtils.MaxFilePluginSetting("3ds Max 2022", new List<PluginInfo> { new PluginInfo { name = "VRay", version = "5.1.3" } }));
            // A null path gives an empty name rather than an exception.
            Assert.Equal("", CommonUtils.GetFileNameWithExtention(null));
            Assert.Equal("hall.png", CommonUtils.GetFileNameWithExtention(@"D:\out\hall.png"));
        }
    }
}
