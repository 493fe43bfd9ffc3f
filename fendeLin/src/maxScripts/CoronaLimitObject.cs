/*
 * Holds iteration count, render time and noise values as settable properties.
 */
namespace fendeLin.maxScripts
{
    public class CoronaLimitObject
    {
        public int iterations { get; set; }
        public float renderTime { get; set; }
        public float noiseExtreme { get; set; }

    }
}
