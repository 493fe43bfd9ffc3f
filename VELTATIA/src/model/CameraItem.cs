/*
 * View model for one camera row of a render-settings list, raising PropertyChanged so bound
 * controls refresh. Width and height are kept in step: both are clamped to 1..32768, panorama type
 * 1 forces a 2:1 ratio, and while the lock is on, the other side follows the stored aspect. The
 * lock state is set either through isLock, which also captures the current ratio, or through
 * LockImagePath, which derives it from the icon path. photonModeString is rebuilt only when
 * photonMode is set, using the irradiance and lightCache values current at that moment.
 */
using System.Collections.ObjectModel;
using fendeLin;
using VELTATIA.Utils;
using System;
using fendeLin.maxScripts;

namespace VELTATIA.model
{
    public class CameraItem : ModelBase
    {
        /// <summary>
        /// IsSelected 选中行
        /// </summary>
        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Column1 to Column5, camera, frame, giWidth and giHeight are plain properties, so
        /// assigning them raises no change notification.
        /// </summary>
        private string column1;
        public string Column1
        {
            get { return column1; }
            set { column1 = value; }
        }


        private string column2;
        public string Column2
        {
            get { return column2; }
            set { column2 = value; }
        }


        private string column3;
        public string Column3
        {
            get { return column3; }
            set { column3 = value; }
        }


        private string column4;
        public string Column4
        {
            get { return column4; }
            set { column4 = value; }
        }

        private string column5;
        public string Column5
        {
            get { return column5; }
            set { column5 = value; }
        }


        private string _camera;
        /// <summary>
        /// 摄像机名
        /// </summary>
        public string camera
        {
            get { return _camera; }
            set { _camera = value; }
        }

        private string _frame;
        /// <summary>
        /// 当前帧
        /// </summary>
        public string frame
        {
            get { return _frame; }
            set { _frame = value; }
        }

        
        private int _width;
        /// <summary>
        /// 宽
        /// </summary>
        public int width
        {
            get { return _width; }
            set
            {
                // Clamps to 1..32768 before storing. For example, 40000 becomes 32768, and 0 or a
                // negative value becomes 1.
                if (value >= 32768)
                {
                    value = 32768;
                }
                else if (value <=  1)
                {
                    value = 1;
                }
                _width = value;
                OnPropertyChanged("width");
                if(panorama == 1)
                {
                    // Integer division, and the height setter is bypassed, so an odd width loses
                    // the half: width 1001 gives height 500.
                    _height = _width / 2;
                    OnPropertyChanged("height");
                }
                else
                {
                    if(isLock)
                    {
                        // The float quotient is truncated. With aspect 1.778, width 1000 gives
                        // 562.43, so the height is 562.
                        _height = (int)(value / aspect);
                        OnPropertyChanged("height");
                    }
                }

            }
        }


        /// <summary>
        /// 高
        /// </summary>
        private int _height;
        public int height
        {
            get { return _height; }
            set
            {
                if (value >= 32768)
                {
                    value = 32768;
                }
                else if (value <= 1)
                {
                    value = 1;
                }
                _height = value;
                OnPropertyChanged("height");
                // Panorama 1 forces 2:1. Width goes through its setter, whose clamp to 32768 then
                // brings the height back to half of it.
                if (panorama == 1)
                {
                    width = _height * 2;
                }
                else
                {
                    if (isLock)
                    {
                        // Mirrors the width case and also truncates: height 562 with aspect 1.778
                        // gives 999.24, so the width becomes 999, not the 1000 it started from.
                        _width = (int)(value * aspect);
                        OnPropertyChanged("width");
                    }
                }
                
            }
        }


        private float _aspect;
        /// <summary>
        /// 高宽决定后  reaspect 对应变化
        /// </summary>
        public float aspect
        {
            get { return _aspect; }
            set
            {
                _aspect = value;
                OnPropertyChanged("aspect");
            }
        }

        private bool _isLock;
        /// <summary>
        /// 是否锁定宽高
        /// </summary>
        public bool isLock
        {
            get { return _isLock; }
            set
            {
                _isLock = value;
                OnPropertyChanged("IsLock");
                if (_isLock)
                {
                    // Captures the current ratio rounded to three decimals. For example, 1920x1080
                    // gives 1.7777…, then 1778 / 1000 = 1.778. Turning the lock off leaves the old
                    // aspect in place.
                    aspect = (float)(Math.Round(width / (double)height * 1000) / 1000);
                }

            }
        }

        private string _lockImagePath;
        /// <summary>
        /// 显示锁定图标
        /// </summary>
        public string LockImagePath
        {
            get { return _lockImagePath; }
            set
            {
                _lockImagePath = value;
                OnPropertyChanged("LockImagePath");
                // Assigns the field rather than isLock, so aspect is not recomputed. The lock
                // counts as on unless the path contains "unlock".
                _isLock = !_lockImagePath.Contains("unlock");
                OnPropertyChanged("IsLock");
            }
        }

        private int _panorama;
        /// <summary>
        /// 全景摄像机
        /// 0 或者 null 不是全景摄像机;  1  是360度全景摄像机; 2 是360 XZ全景摄像机;  3 是360度有上盖全景摄像机;
        /// </summary>
        public int panorama
        {
            get { return _panorama; }
            set
            {
                _panorama = value;
                OnPropertyChanged("PanoramicTypeIndex");
                // For type 1 the height setter runs, and it calls the width setter in turn, so the
                // width is evened out. Width 1001 gives height 500, then width 1000 and height
                // 500.
                if (_panorama == 1)//如果是选择了360全景摄像机 
                {
                    //宽度不变 高的值为宽的一半
                    height = width / 2;
                    // The icon path is written to the field, not to LockImagePath, so isLock keeps
                    // its value. Any type other than 1 shows the unlocked icon.
                    _lockImagePath = PublicParam.lockPanoramaImagepath;
                    OnPropertyChanged("LockImagePath");

                }
                else
                { 
                    _lockImagePath = PublicParam.unlockPanoramaImagepath;
                    OnPropertyChanged("LockImagePath");
                }
            } 
        }
        /// <summary>
        /// 光子引擎模式
        /// 0 JP 1 LC 2 BF_PHOTON 3智能渲染
        /// </summary>
        private int? _photonMode;
        public int? photonMode {
            get { return _photonMode; }
            set {
                _photonMode = value;
                OnPropertyChanged("photonMode");
                // Only 0, 1 and 2 build the text. Any other value, or null, keeps the previous
                // string but still raises the photonModeString notification.
                if (_photonMode == 0)
                {
                    _photonModeString = PublicParam.JPName;
                }
                else if (_photonMode == 2)
                {
                    _photonModeString = PublicParam.BFName;
                }
                else if (_photonMode == 1)
                {
                    // Mode 1 shows the irradiance and light-cache file names joined as
                    // "a.vrmap;b.vrlmap", or the one name that is set.
                    var irrName = CommonUtils.GetFileNameWithExtention(_irradiance);
                    var lcnName = CommonUtils.GetFileNameWithExtention(_lightCache);
                    // Starts empty so that only the names found are joined. When neither file is
                    // set, PublicParam.LCName is used.
                    _photonModeString = "";
                    if (!string.IsNullOrEmpty(irrName))
                    {
                        _photonModeString = irrName;
                    }
                    if (!string.IsNullOrEmpty(lcnName))
                    {
                        _photonModeString += (string.IsNullOrEmpty(irrName) ? "" : ";") + lcnName;
                    }
                    if (string.IsNullOrEmpty(_photonModeString))
                    {
                        _photonModeString = PublicParam.LCName;
                    }
                }
                OnPropertyChanged("photonModeString");
            }

        }

        private string _photonModeString;
        /// <summary>
        /// Setting this directly replaces the text only until photonMode is next set.
        /// </summary>
        public string photonModeString
        {
            get { return _photonModeString; }
            set
            {
                _photonModeString = value;
                OnPropertyChanged("photonModeString");
            }
        }

        private int? _giWidth;

        public int? giWidth
        {
            get { return _giWidth; }
            set { _giWidth = value; }
        }

        private int? _giHeight;

        public int? giHeight
        {
            get { return _giHeight; }
            set { _giHeight = value; }
        }

        /// <summary>
        /// Changing irradiance or lightCache does not refresh photonModeString. photonMode must be
        /// set again for the new file names to show.
        /// </summary>
        private string _irradiance;
        public string irradiance
        {
            get { return _irradiance; }
            set
            {
                _irradiance = value;
                OnPropertyChanged("Irradiance");
            }
        }

        private string _lightCache;
        public string lightCache
        {
            get { return _lightCache; }
            set
            {
                _lightCache = value;
                OnPropertyChanged("LightCache");
            }
        }


        /// <summary>
        /// Holds the choices offered for panorama. Nothing in this class reads it.
        /// </summary>
        private ObservableCollection<PanoramicType> _panoramicTypes;
        public ObservableCollection<PanoramicType> PanoramicTypes
        {
            get { return _panoramicTypes; }
            set { _panoramicTypes = value; }
        }
    }
}
