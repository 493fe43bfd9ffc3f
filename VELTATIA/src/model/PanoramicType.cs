/*
 * Plain pair of a panorama flag and the text shown for it. CameraItem.PanoramicTypes holds a list
 * of these, and neither property raises change notification.
 */
namespace VELTATIA.model
{
    public class PanoramicType
    {

        private int panoramic;
        /// <summary>
        /// 是否全景
        /// 0 false 1 true
        /// </summary>
        public int Panoramic
        {
            get { return panoramic; }
            set { panoramic = value; }
        }

        private string stateString;
        /// <summary>
        /// 选择全景时显示的名字
        /// </summary>
        public string StateString
        {
            get { return stateString; }
            set { stateString = value; }
        }
    }
}
