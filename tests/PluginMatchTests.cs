/*
 * Calls PluginMatch._comparePluginInfo directly with scene and cloud text, both as name|versions
 * lines, and checks which cloud version each scene plugin receives. It stays outside the host
 * collection because only the two strings are involved.
 */
using fendeLin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PluginMatch's rules: each scene plugin takes the nearest cloud version.
    /// </summary>
    public class PluginMatchTests
    {
        [Fact]
        public void SceneVersionTakesTheNearestCloudVersion()
        {
            // Names match regardless of case and the scene spelling is kept. Forest has no cloud
            // entry and RailClone no scene entry, so neither appears.
            var result = PluginMatch._comparePluginInfo("VRay|5.1.2\r\nForest|7.4", "vray|4.1,5.1.3,6.0\r\nRailClone|4.0\r\n");

            var match = Assert.Single(result);
            Assert.Equal("VRay", match.name);
            Assert.Equal("5.1.3", match.version);
            Assert.Equal("5.1.2", match.originalVersion);
            // Nearest is by number in either direction: from 5.0, 5.9 is 0.9 away and 4.0 is 1.0.
            Assert.Equal("5.9", Assert.Single(PluginMatch._comparePluginInfo("VRay|5.0", "VRay|4.0,5.9")).version);
        }

        [Fact]
        public void UnknownSceneVersionTakesTheHighest()
        {
            // The numeric highest, 10.1, wins over 9.2, which a text sort would put last. The * is
            // reported as original version 0.
            var match = Assert.Single(PluginMatch._comparePluginInfo("Corona|*", "Corona|7.0,10.1,9.2"));

            Assert.Equal("10.1", match.version);
            Assert.Equal("0", match.originalVersion);
        }

        [Fact]
        public void NoParsableCloudVersionTakesTheLastEntry()
        {
            var match = Assert.Single(PluginMatch._comparePluginInfo("Forest|7.4", "Forest|6,7"));

            Assert.Equal("7", match.version);
        }
    }
}
