/*
 * Collects two file paths, one for irradiance and one for the light cache, and reports them to
 * subscribers on save. Both combo boxes list the PhotonReboundType values. Choosing the value
 * equal to GetString15 enables that row's browse button and opens its file dialog at once, and any
 * other value disables it. Commit raises SaveButtonClicked with whatever text the two path boxes
 * hold, then closes; Cancel and Close only close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Strings;
using VELTATIA.Utils;
using VELTATIA.model;
using Properties;

namespace VELTATIA
{
    /// <summary>
    /// PhotonMaping指定其他窗口的逻辑代码
    /// </summary>
    public partial class PhotonModeSettingWindow
    {
        /// <summary>
        /// 保存按钮点击事件
        /// </summary>
        public event EventHandler<SaveButtonClickEventArgs> SaveButtonClicked;

        /// <summary>
        /// 串行摄影机名称
        /// </summary>
        public string CameraName = StringPool.GetString14();

        /// <summary>
        /// PhotonMaping指定其他窗口的构造函数
        /// </summary>
        public PhotonModeSettingWindow()
        {
            InitializeComponent();
            IrradianceComboBox.ItemsSource = Enum.GetValues(typeof(PhotonReboundType));
            LightCacheComboBox.ItemsSource = Enum.GetValues(typeof(PhotonReboundType));
            IrradianceComboBox.SelectedIndex = 0;
            LightCacheComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 取消退出 关闭窗体
        /// </summary>
        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 鼠标按住左键移动窗口
        /// </summary>
        private void MyWindows_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// 选择的串行摄影机是否是自定义请求
        /// </summary>
        private void CbxIrradiance_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems is null || e.AddedItems.Count <= 0)
            {
                return;
            }

            // Convert.ToString gives the enum value's name, which is compared ordinally, so case
            // must match exactly.
            string o = Convert.ToString(e.AddedItems[0]);
            // The button's enabled state also serves as the flag read just below, which keeps
            // enabling and opening the dialog in step.
            IrradianceBrowseButton.IsEnabled = string.Equals(o, StringPool.GetString15(), StringComparison.Ordinal);

            if (IrradianceBrowseButton.IsEnabled)
            {
                // The handler reads neither argument, so null event args are enough.
                btnOpenIrradiance_OnClick(IrradianceBrowseButton,null);
            }
        }

        private void CbxLightCache_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems is null || e.AddedItems.Count <= 0)
            {
                return;
            }
            string o = Convert.ToString(e.AddedItems[0]);
            // Same rule as the irradiance row: only the GetString15 value enables browsing and
            // opens the dialog.
            LightCacheBrowseButton.IsEnabled = string.Equals(o, StringPool.GetString15(), StringComparison.Ordinal);
            if (LightCacheBrowseButton.IsEnabled)
            {
                btnLightCache_OnClick(LightCacheBrowseButton, null);
            }
        }

        private void btnOpenIrradiance_OnClick(object sender, RoutedEventArgs e) 
        {
            string s = CommonUtils.OpenFileReturnPath(StringPool.GetString16(), StringPool.GetString17());
            // A cancelled dialog returns an empty path, which keeps the path already chosen.
            if (!string.IsNullOrEmpty(s))
                IrradiancePathBox.Text = s;
        }

        private void btnLightCache_OnClick(object sender, RoutedEventArgs e)
        {
            string s = CommonUtils.OpenFileReturnPath(StringPool.GetString18(), StringPool.GetString19());
            if (!string.IsNullOrEmpty(s))
                LightCachePathBox.Text = s;
        }
        private void btnCommit_OnClick(object sender, RoutedEventArgs e)
        {
            // The path boxes are not cleared when another value is chosen, so a path picked
            // earlier is still sent.
            SaveButtonClicked?.Invoke(this, new SaveButtonClickEventArgs(IrradiancePathBox.Text, LightCachePathBox.Text));
            Close();
        }

        /// <summary>
        /// 取消保存 关闭窗体
        /// </summary>
        private void btnClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 设置串行摄影机名称
        /// </summary>
        public void setCameraName(string name)
        {
            // Updates both the field and the text on screen; until this is called the field holds
            // GetString14.
            CameraName = name;
            CameraNameText.Text = CameraName;
        }
    }

    /// <summary>
    /// 按钮点击事件
    /// </summary>
    public class SaveButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// Text of the irradiance path box at the moment of saving.
        /// </summary>
        public string Irradiance { get; }

        public string LightCache { get; }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        public SaveButtonClickEventArgs(string irradiance, string lightCache)
        {
            Irradiance = irradiance;
            LightCache = lightCache;
        }
    }
}
