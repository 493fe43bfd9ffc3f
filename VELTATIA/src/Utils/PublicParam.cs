namespace VELTATIA.Utils
{
    /// <summary>
    /// Values shared by the camera grid: the lock images and the photon-mode names (0 JP, 1 LC,
    /// 2 BF_PHOTON). A path that holds "unlock" reads as unlocked.
    /// </summary>
    public static class PublicParam
    {
        public static string lockPanoramaImagepath = "pack://application:,,,/Resources/lock.png";
        public static string unlockPanoramaImagepath = "pack://application:,,,/Resources/unlock.png";
        public static string JPName = "JP";
        public static string LCName = "LC";
        public static string BFName = "BF_PHOTON";
    }
}
