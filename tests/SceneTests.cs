/*
 * Feeds scene answers to the shared Host, which plays 3ds Max, then checks what the library's
 * scene calls read from them and which MAXScript they send, as host.Scripts() records it.
 * OpenScene is the common scene that the other test classes start from too. Each test here sets
 * the scene it needs instead of relying on one left by another test.
 */
using System.Collections.Generic;
using System.IO;
using fendeLin;
using fendeLin.maxScripts;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The scene jobs of the library, on the 3ds Max stand-in and the client replacement.
    /// </summary>
    [Collection("host")]
    public class SceneTests
    {
        private readonly Host host;

        public SceneTests(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Maps each script expression to the answer the host returns for it. The renderer argument
        /// becomes the _GetMacylaFen() answer.
        /// </summary>
        public static Dictionary<string, object> OpenScene(string renderer)
        {
            return new Dictionary<string, object>
            {
                ["max_version_()"] = "3ds Max 2022",
                ["_GetMacylaFen()"] = renderer,
                ["_GetMaxJobName()"] = "hall.max",
                ["_GetMaxGamma()"] = 2.2,
                ["_GetOpendMaxFilePath()"] = @"C:\scenes\hall.max",
                ["_GetMaxSPVersion()"] = "3DSMAX_SERVICE_PACK=1",
                ["getOutputPath"] = @"D:\out\hall.png",
                ["parserCameras()"] = "Cam1|x|0|x|1920|x|1080|x|1|xx|Cam2|x|5|x|800|x|600|x|0|xx|",
                ["parserFiles()"] = @"FILE|C:\m\a.jpg|C:\m\b.jpg|C:\m\a.jpg|C:\m\A.jpg",
                ["parserGIMode()"] = 1,
                ["getCoronaRenderTime()"] = 3600,
                ["getCoronaRenderPassLimit()"] = 40,
                ["getCoronaRenderTargetError()"] = 2.5,
            };
        }

        [Fact]
        public void InitAndEncryptedScriptsReachMax()
        {
            // init(2022) is expected to succeed and send zalreMex(); to the host.
            Assert.True(maxSDKHandler.init(2022));
            Assert.Contains("zalreMex();", host.Scripts());

            maxSDKHandler.ExecuteMaxscriptCommandDecrypt(Path.Combine(host.InstallDir, "scripts", "3dsmax", "pluginsmatch.mse"));

            // Line endings are normalised, so the marker line and the file's text match whatever
            // newline the host logs.
            Assert.Contains("-- ExecuteMaxscriptCommand\n-- stand-in for pluginsmatch.mse", host.Scripts().Replace("\r\n", "\n"));
        }

        [Fact]
        public void ResolveVRayReadsCamerasFilesAndPhotonMode()
        {
            host.Scene(OpenScene("V_Ray_5__update_2"));

            // Argument 1 fills vrParamInfo and argument 2 fills crParamInfo.
            Assert.True(analyzer.Resolve(1));

            VRParams vr = analyzer.vrParamInfo;
            // parserCameras() records end in |xx| and fields are split by |x|: name, a number not
            // checked here, width, height and the active flag. So Cam2 gives 800 × 600 and flag 0.
            Assert.Equal(new[] { "Cam1", "Cam2" }, vr.rows.ConvertAll(c => c.camera));
            Assert.Equal(new int?[] { 1, 0 }, vr.rows.ConvertAll(c => c.activate));
            // parserGIMode() answers 1, and every row takes that as its photon mode.
            Assert.All(vr.rows, c => Assert.Equal(1, c.photonMode));
            Assert.Equal(new int?[] { 800, 600 }, new[] { vr.rows[1].giWidth, vr.rows[1].giHeight });
            // The files answer loses its FILE tag and the repeated a.jpg. A.jpg stays, so
            // duplicates are found with case counted.
            Assert.Equal(new List<string> { @"C:\m\a.jpg", @"C:\m\b.jpg", @"C:\m\A.jpg" }, vr.files);
            Assert.Equal(@"D:\out\hall.png", vr.ResultDir);
            Assert.Equal("3ds Max 2022", vr.software);
            // The service-pack answer becomes the one environment variable.
            Assert.Equal(new List<string> { "3DSMAX_SERVICE_PACK=1" }, vr.custom.env_vars);
            Assert.Contains("fenmeZo.mse", host.Scripts());
            // Resolving is also expected to run fenmeZo.mse and to send a getOutputPath call
            // naming D:\\RenderResult.
            Assert.Contains("getOutputPath \"D:\\\\RenderResult\";", host.Scripts());
        }

        [Fact]
        public void ResolveCoronaReadsItsLimits()
        {
            host.Scene(OpenScene("Corona_8"));

            Assert.True(analyzer.Resolve(2));

            CRParams cr = analyzer.crParamInfo;
            // Limits come from the three getCorona answers: 3600, 40 and 2.5. The last is kept as
            // text in the current culture's float format.
            Assert.Equal(3600f, cr.time);
            Assert.Equal(40f, cr.iteration);
            Assert.Equal(2.5f.ToString(), cr.noiseLevelLimit);
            Assert.Equal(2, cr.rows.Count);
        }

        [Fact]
        public void ResolveFailsWithoutOutputPathOrKnownRenderer()
        {
            var scene = OpenScene("V_Ray_5__update_2");
            scene.Remove("getOutputPath");
            host.Scene(scene);

            // Without getOutputPath, both renderers fail, and code 0 fails as well.
            Assert.False(analyzer.Resolve(1));
            Assert.False(analyzer.Resolve(2));
            Assert.False(analyzer.Resolve(0));
        }

        [Fact]
        public void LutFilesKeepOnlyThoseThatExist()
        {
            string lut = Path.GetTempFileName();
            // Of the two |-separated paths, only the temp file exists on disk, so only it is kept.
            host.Scene(new Dictionary<string, object> { ["parserLutFiles()"] = lut + "|/no/such/file.cube" });

            Assert.Equal(new List<string> { lut }, analyzer.GetLutFiles());
        }

        [Fact]
        public void RenderOutputGoesToTheResolvedEngine()
        {
            host.Scene(OpenScene("V_Ray_5__update_2"));
            Assert.True(analyzer.Resolve(1));
            var scene = OpenScene("Corona_8");
            host.Scene(scene);
            Assert.True(analyzer.Resolve(2));
            scene["getOutputPath"] = @"D:\out\hall2.exr";
            scene["recordBitmapValue()"] = "bitmap-info";
            host.Scene(scene);

            // Both engines were resolved, the second one last. The changed output then reaches
            // only crParamInfo, and vrParamInfo keeps a null output file.
            analyzer.SetRenderOutput();

            Assert.Equal(@"D:\out\hall2.exr", analyzer.crParamInfo.outputFile);
            Assert.Equal("bitmap-info", analyzer.crParamInfo.custom.img_info);
            Assert.Null(analyzer.vrParamInfo.outputFile);
        }

        [Fact]
        public void SaveMaxFileReadsItsThreeAnswerForms()
        {
            // Three answer forms are covered: state|message|path; state|message with no path; and
            // text without fields, which gives state 0 and no path.
            host.Scene(new Dictionary<string, object> { ["_SaveMaxFile()"] = @"1|saved|C:\copies\hall\hall.max" });
            maxSaver saved = maxScriptFunction.SaveMaxFile();
            Assert.Equal(new object[] { 1, "saved", @"C:\copies\hall\hall.max" }, new object[] { saved.state, saved.msg, saved.targetPath });

            host.Scene(new Dictionary<string, object> { ["_SaveMaxFile()"] = "0|no such folder" });
            maxSaver missing = maxScriptFunction.SaveMaxFile();
            Assert.Equal(new object[] { 0, "no such folder", null }, new object[] { missing.state, missing.msg, missing.targetPath });

            host.Scene(new Dictionary<string, object> { ["_SaveMaxFile()"] = "error" });
            maxSaver unknown = maxScriptFunction.SaveMaxFile();
            Assert.Equal(0, unknown.state);
            Assert.Null(unknown.targetPath);
        }
    }
}
