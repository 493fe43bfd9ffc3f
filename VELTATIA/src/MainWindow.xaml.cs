/*
 * Builds a window that reads the open scene's cameras and render settings, lets the user choose
 * either an acceleration mode button or a plan from a combo box, and submits a render job. The
 * setup methods run in a fixed order. They fill the controls from the scene analyzer, the client
 * handler, the registry and the plan file, then restore saved choices from an ini section keyed by
 * renderer family, MaxVersion and ThirdPart. Event handlers keep the mode buttons, plan combo,
 * photon-proportion radios and AO and gamma grids in step through the shared fields SelectedMode,
 * giVrayScaleValue and speedRenderName. On submit, the VR or CR branch copies control values into
 * the analyzer's parameter object and saves the scene file. It then checks size limits, serializes
 * the object to JSON, writes the choices back to the ini file, sends the job and closes the
 * window.
 */
using App.Strings;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VELTATIA.model;
using VELTATIA.Utils;
using VELTATIA.widget;
using fendeLin;
using fendeLin.maxScripts;

namespace VELTATIA
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 列表数据
        /// </summary>
        public ObservableCollection<CameraItem> CameraItems { get; set; }
        /// <summary>
        /// Replaced by a new collection in LoadInitValue each time the plan file loads. The combo's
        /// ItemsSource is pointed at that new collection, because the old one is never updated.
        /// </summary>
        public ObservableCollection<string> Plans { get; set; }
        /// <summary>
        /// No code in this file assigns this property. SelectAllCameras_Click only reads it and
        /// copies it into every camera row.
        /// </summary>
        public bool IsAllSelected { get; set; }
        /// <summary>
        /// Replaced by the analyzer's sceneFile in ResolveScene. The constructor's size check,
        /// ModelChecked's 4 GiB test and the plan-combo limit check all measure this path.
        /// </summary>
        public string SceneFilePath = StringPool.GetString14();
        /// <summary>
        /// Set by UpdateBasicConfig from the renderer type. It chooses between the VR and CR
        /// panels, ini keys, slider setup and submit branch throughout the window.
        /// </summary>
        public bool isVR = false;
        public string ThirdPart = StringPool.GetString14();
        public string MaxVersion = StringPool.GetString14();
        /// <summary>
        /// Modes returned by ClientHandler.GetSpeedMode. ModelChecked and the submit path search
        /// this list by id or name to find the price text, promo dialogs and the queue value used
        /// as renderRate.
        /// </summary>
        private List<SpeedDataItem> speedMode = null;
        /// <summary>
        /// The acceleration button that currently counts as chosen. Submit takes the speed-mode
        /// path only when this is non-null and its IsSelected is true. Clearing IsSelected while
        /// keeping the reference is how the photon-buffer handling switches the mode off but can
        /// restore it later.
        /// </summary>
        public RadioButtonWithImage SelectedMode = null;


        /// <summary>
        /// Taken from analyzer.vrParamInfo and edited in place until submit serializes it. When
        /// isVR is false it is not set, and only OriginCRParamInfo is used.
        /// </summary>
        public VRParams OriginVRParamInfo;
        /// <summary>
        /// LUT paths found in the scene. The edit window replaces its contents, and submit merges
        /// them, with duplicates removed, into the job's file list.
        /// </summary>
        public List<string> VRLutFilesList;
        public List<string> VRVFBFilesList;
        /// <summary>
        /// Taken from analyzer.crParamInfo for CR scenes and edited in place by the sliders and the
        /// submit path before it is serialized.
        /// </summary>
        public CRParams OriginCRParamInfo;
        /// <summary>
        /// Stays null if its constructor throws in MainWindow. Every ini read and write goes
        /// through it, with RenderString as the section.
        /// </summary>
        private IniFilesOperator iniFilesOperator;
        private string RenderString = StringPool.GetString14();
        /// <summary>
        /// Client-side plugin list for MaxVersion. It is sent as the job's plugins when
        /// clientPluginRadio is checked.
        /// </summary>
        private List<PluginInfo> mtpklist;
        /// <summary>
        /// Plugins matched from the scene file, or the user's picks from the renderer settings
        /// window. It is sent as the job's plugins when filePluginRadio is checked.
        /// </summary>
        private List<PluginInfo> avaliablelist;
        /// <summary>
        /// Each child window is created on first open and set back to null by its Closed handler,
        /// so the next open builds a fresh window and attaches its handlers again.
        /// </summary>
        private EditFileListWindow editfildListWindownew = null;
        private PhotonModeSettingWindow photonModeSettingWindow = null;
        private MaxFileRendererSettingWindow maxFileRendererSettingWindow = null;
        /// <summary>
        /// Set from VipScheme only when a plan passes the file-size check in
        /// VipSelectionComBoxSelectionChanged; it stays -1 until then.
        /// </summary>
        private int speedRateLimit = -1;
        /// <summary>
        /// Fraction of the camera size used for the GI pass when a camera's photonMode is 2. It is
        /// -1 until photonProportionInit or LostRadioButton_Checked sets it to a plan value or to
        /// one of 1, 0.75, 0.5 or 0.25.
        /// </summary>
        private float giVrayScaleValue = -1f;
        /// <summary>
        /// A value of -1 means the scene gave no gamma. In that case the gamma grid is disabled,
        /// and at submit the -1 that ResolveScene copied into the parameter object is left in
        /// place.
        /// </summary>
        private float gammaValue = -1f;
        /// <summary>
        /// Name of the plan chosen in renderModeCombo, reset whenever the combo reports no added
        /// item. Submit passes this plan's scheme id to the server file-size check.
        /// </summary>
        private string speedRenderName = StringPool.GetString14();
        /// <summary>
        /// Multiplied by standardOriginalFilesizelimit (1073741824 bytes) to give the hard limit: 6
        /// × 1073741824 = 6442450944 bytes. The int is promoted to long, so the product does not
        /// overflow.
        /// </summary>
        int filesizelimit = 6;  //单文件限制大小
        long standardOriginalFilesizelimit = 1073741824L;  //原文件限制大小
        /// <summary>
        /// Format string that receives filesizelimit as its argument in the size-limit message,
        /// both at startup and at submit.
        /// </summary>
        string filesizelimittips = StringPool.GetString29();
        /// <summary>
        /// CRUnoptimizedTips is shown by ModelChecked and by the CR submit path when a scene of 4
        /// GiB or more is about to use one of two specific modes.
        /// </summary>
        public string CROptimizedTips = StringPool.GetString30();
        public string CRUnoptimizedTips = StringPool.GetString31();
        /// <summary>
        /// Shown by the CR submit path when the time slider is 0 or below.
        /// </summary>
        private string renderTimeTips = StringPool.GetString32();
        /// <summary>
        /// Shown when the client's file-size check for the chosen plan fails, either in the combo
        /// handler or at submit.
        /// </summary>
        public string OptimizationLimitedTips = StringPool.GetString33();
        /// <summary>
        /// Shown at submit when neither a selected mode button nor a plan name is present.
        /// </summary>
        public string UnselectRenderModeOrOptimizattion = StringPool.GetString34();
        string jobsubmiterror = StringPool.GetString35();
        string jobsubmitsuccess = StringPool.GetString36();
        string jobsubbmittingtips = StringPool.GetString37();
        /// <summary>
        /// submit is the label the start button gets back after an early return; jobsubbmittingtips
        /// is its label while busy.
        /// </summary>
        string submit = StringPool.GetString38();
        /// <summary>
        /// Shown at submit when no camera row is selected.
        /// </summary>
        string noSelectedViewTips = StringPool.GetString39();
        private Window parentWindow;


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parentWindow"></param>
        public MainWindow(Window parentWindow)
        {
            // Setup order matters. UpdateBasicConfig sets isVR, MaxVersion and the gamma value
            // that ResolveScene and the panels read. LoadInitValue fills Plans and points the plan
            // combo at it. The ini reader must exist before
            // UpdateConfigWithFile. RefreshButton_Click repeats the same order without recreating
            // the ini reader.
            this.parentWindow = parentWindow; // 获取父窗口
            // Must run first, because every setup method below writes to the named controls it
            // creates.
            InitializeComponent();
            LogEntry.WriteInfo(StringPool.GetString40()); //写进日志
            UpdateBasicConfig();
            LoadInitValue();
            ResolveScene();
            UpdateSelectionPanel();
            UpdateClientADShow();
            UpdateClientSpeedRenderModeShow();
            UpdateConfigs();
            // Built after UpdateConfigs but before UpdateConfigWithFile. If construction throws,
            // the failure is only logged and iniFilesOperator stays null. UpdateConfigWithFile's
            // reads then fail inside its own catch.
            try
            {
                iniFilesOperator = new IniFilesOperator();
            }
            catch (Exception ex)
            {
                LogEntry.WriteInfo(string.Format(StringPool.GetString41(), ex));
            }
            LogEntry.WriteInfo(StringPool.GetString42()); //写进日志
            UpdateConfigWithFile();
            // Set after all setup calls, so bindings against this window's properties see the
            // filled collections.
            this.DataContext = this;
            // Measures the path that ResolveScene took from the analyzer, not the value the field
            // started with.
            long filesize = CommonUtils.GetFileSize(SceneFilePath);
            LogEntry.WriteInfo(string.Format(StringPool.GetString43(), filesize)); //写进日志
            // ContentRendered fires after the first layout and render. The deferred mode setup and
            // the closing of the parent therefore happen only once this window is on screen.
            ContentRendered += MainWindow_ContentRendered;
            //检查文件大小，如果大于6G，提示并关闭窗口
            if (filesize >= filesizelimit * standardOriginalFilesizelimit)
            {
                // The window is closed only if the message box returns OK.
                var result = CustomMessageBox.ShowOk(string.Format(filesizelimittips, filesizelimit), StringPool.GetString7());
                if (result == CustomMessageBoxResult.OK)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// MainWindow正式显示后执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            LogEntry.WriteInfo(StringPool.GetString44()); //写进日志
            // Applies the initially chosen mode so the price text and panels match it. This
            // happens only when the checkbox restored from the saved photon-buffer flag is
            // explicitly false; null does not count. ModelChecked never reads its event-args
            // argument, so null is passed.
            if (selectAllCheckBox.IsChecked == false && SelectedMode != null)
                ModelChecked(SelectedMode, null);
            // The caller's window stays open until this one has rendered; the null-conditional
            // allows a null parent.
            this.parentWindow?.Close();
            LogEntry.WriteInfo(StringPool.GetString45());//写进日志
        }

        /// <summary>
        /// 加载文档数据
        /// </summary>
        void ResolveScene()
        {
            // On failure the method returns before CameraItems is rebuilt. A failed refresh
            // therefore keeps the previous rows and parameter objects, and on the first run
            // CameraItems stays null.
            var ok = analyzer.Resolve(CommonUtils.CurrentRendererType());
            if (!ok)
            {
                CustomMessageBox.ShowOk(StringPool.GetString46(), StringPool.GetString7());
                return;
            }

            // A new collection on every call. The grid is pointed at it at the end, so rows from
            // an earlier scene do not linger.
            CameraItems = new ObservableCollection<CameraItem>();

            if (isVR)
            {
                VRLutFilesList = analyzer.GetLutFiles();
                // The null-conditional counts keep a missing LUT list from throwing; the log and
                // the text box then show an empty count.
                LogEntry.WriteInfo(string.Format(StringPool.GetString47(), VRLutFilesList?.Count));
                lutCountTextBox.Text = Convert.ToString(VRLutFilesList?.Count);

                VRVFBFilesList = new List<string>();
                // The analyzer's object is used directly and edited from here until submit. The
                // gamma read in UpdateBasicConfig, which may be -1, replaces the scene's own
                // value.
                OriginVRParamInfo = analyzer.vrParamInfo;
                OriginVRParamInfo.gamma = gammaValue;
                // SceneFilePath follows the analyzer from here on.
                SceneFilePath = OriginVRParamInfo.sceneFile;
                // Each scene row becomes one grid item. An activate value of 1 preselects it; any
                // other value leaves it unselected.
                foreach (var item in OriginVRParamInfo.rows)
                {
                    // Aspect uses float division, for example 1920 / 1080 ≈ 1.778. A zero height
                    // gives infinity or NaN rather than an exception. Each item gets its own
                    // two-entry PanoramicTypes list, with values 0 and 1.
                    CameraItems.Add(new CameraItem()
                    {
                        camera = item.camera,
                        width = item.width,
                        height = item.height,
                        aspect = (float)item.width / (float)item.height,
                        frame = item.frame,
                        panorama = item.panorama,
                        photonMode = item.photonMode,
                        giWidth = item.giWidth,
                        giHeight = item.giHeight,
                        irradiance = item.irradiance,
                        lightCache = item.lightCache,
                        IsSelected = item.activate == 1,
                        // 创建 PanoramicTypes 集合并添加到 PanoramicType 属性
                        PanoramicTypes = new ObservableCollection<PanoramicType> { new PanoramicType { Panoramic = 0, StateString = StringPool.GetString48() }, new PanoramicType { Panoramic = 1, StateString = StringPool.GetString49() } },
                    });
                }

                // The hint is shown only for VR scenes and is collapsed in the CR branch.
                hintTextBlock.Visibility = Visibility.Visible;
                // Path.GetExtension keeps the dot, so a result path ending in .exr shows .EXR.
                vrOutputExtBox.Text = Path.GetExtension(OriginVRParamInfo.ResultDir).ToUpper();
            }
            else
            {
                // CR mirror of the VR setup: same gamma override, same SceneFilePath update and
                // same row mapping, without the LUT list.
                OriginCRParamInfo = analyzer.crParamInfo;
                OriginCRParamInfo.gamma = gammaValue;
                SceneFilePath = OriginCRParamInfo.sceneFile;

                foreach (var item in OriginCRParamInfo.rows)
                {
                    CameraItems.Add(new CameraItem()
                    {
                        camera = item.camera,
                        width = item.width,
                        height = item.height,
                        aspect = (float)item.width / (float)item.height,
                        frame = item.frame,
                        panorama = item.panorama,
                        photonMode = item.photonMode,
                        giWidth = item.giWidth,
                        giHeight = item.giHeight,
                        irradiance = item.irradiance,
                        lightCache = item.lightCache,
                        IsSelected = item.activate == 1,
                        // 创建 PanoramicTypes 集合并添加到 PanoramicType 属性
                        PanoramicTypes = new ObservableCollection<PanoramicType> { new PanoramicType { Panoramic = 0, StateString = StringPool.GetString48() }, new PanoramicType { Panoramic = 1, StateString = StringPool.GetString49() } },
                    });
                }

                // Seeds the CR sliders from the scene. UpdateConfigWithFile later overwrites them
                // with saved values when those parse.
                timeSlider.Value = OriginCRParamInfo.time;
                iterationSlider.Value = OriginCRParamInfo.iteration;
                noiseSlider.Value = Convert.ToDouble(OriginCRParamInfo.noiseLevelLimit);
                hintTextBlock.Visibility = Visibility.Collapsed;
                // Shows the CR output extension in upper case, dot included, as the VR branch
                // does.
                crOutputExtBox.Text = Path.GetExtension(OriginCRParamInfo.ResultDir).ToUpper();
            }

            if (cameraDataGrid != null)
                cameraDataGrid.ItemsSource = CameraItems;
        }

        /// <summary>
        /// 加载初始值
        /// </summary>
        void LoadInitValue()
        {
            // The plan combo starts disabled and the checkbox unchecked. In this file only
            // PhotonModeFeja_Checked enables the combo again, and UpdateConfigWithFile may check
            // the box from the saved flag.
            renderModeCombo.IsEnabled = false;
            selectAllCheckBox.IsChecked = false;
            // Renderer type 1 is the VR family (see UpdateBasicConfig), so this index starts at
            // zero. Plans is assigned only when the scheme file loads; otherwise it keeps its
            // previous value. The combo is pointed at the new list, since refresh replaces Plans.
            var openscheme = VipScheme.InitReadVipScheme(CommonUtils.CurrentRendererType() - 1);//加载完配置文档之后生效
            if (openscheme)
            {
                var plans = VipScheme.GetAllPlanNames();
                Plans = new ObservableCollection<string>(plans);
                renderModeCombo.ItemsSource = Plans;
            }
        }

        /// <summary>
        /// 读取客户端修改过的值
        /// </summary>
        void UpdateBasicConfig()
        {
            // Renderer type 1 means VR; any other type takes the CR paths.
            isVR = CommonUtils.CurrentRendererType() == 1;
            try
            {
                // MaxVersion is assigned before the log call. The log takes its last four
                // characters, so a shorter value throws there, and the catch logs the failure with
                // MaxVersion already set.
                MaxVersion = maxScriptFunction.GetMaxVersion();
                LogEntry.WriteInfo(string.Format(StringPool.GetString50(), isVR, MaxVersion.Substring(MaxVersion.Length - 4)));
            }
            catch (Exception e)
            {

                LogEntry.WriteInfo(StringPool.GetString51() + e.ToString()); //写进日志
            }
            //获取3dmax插件列表
            mtpklist = ClientHandler.GetCustomProjectManage(MaxVersion);
            // The client plugin summary produced here is tested below; an empty summary decides
            // the plugin radios.
            clientPluginText.Text = CommonUtils.ClientPluginSetting(MaxVersion, mtpklist);
            //获取MAX文件插件setting
            avaliablelist = PluginMatch.GetFileMatchPluginInfo();
            filePluginText.Text = CommonUtils.MaxFilePluginSetting(MaxVersion, avaliablelist);
            // The stored enable flag picks the client plugin radio. An empty client plugin summary
            // then overrides it by disabling that radio and checking the file radio.
            clientPluginRadio.IsChecked = ClientHandler.GetCustomProjectEnable() == 1;
            if (string.IsNullOrEmpty(clientPluginText.Text))//没有mtpk文件
            {
                LogEntry.WriteInfo(StringPool.GetString52());
                clientPluginRadio.IsEnabled = false;
                filePluginRadio.IsChecked = true;
            }
            try
            {
                // GetRenderGamma returns -1 when there is no gamma. Only the grid for the current
                // family is enabled or dimmed to 0.4 opacity.
                gammaValue = maxScriptFunction.GetRenderGamma();
                if (gammaValue == -1)
                {
                    if (isVR)
                    {
                        vrGammaGrid.IsEnabled = false;
                        vrGammaGrid.Opacity = 0.4;
                    }
                    else
                    {
                        crGammaGrid.IsEnabled = false;
                        crGammaGrid.Opacity = 0.4;
                    }
                }
                else
                {
                    // Truncates to two decimals: 2.2345 → 223.45 → 223 → 2.23. Truncation drops
                    // digits instead of rounding, so 2.239 also becomes 2.23.
                    gammaValue = (float)Math.Truncate(Convert.ToDouble(gammaValue) * 100) / 100;
                    LogEntry.WriteInfo(string.Format(StringPool.GetString53(), gammaValue)); //写进日志
                    if (isVR)
                    {
                        vrGammaGrid.IsEnabled = true;
                        vrGammaGrid.Opacity = 1;
                        // A slider coerces Value into its Minimum–Maximum range, but gammaValue
                        // keeps the uncoerced number that ResolveScene copies.
                        vrGammaSlider.Value = gammaValue;
                    }
                    else
                    {
                        crGammaGrid.IsEnabled = true;
                        crGammaGrid.Opacity = 1;
                        crGammaSlider.Value = gammaValue;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure here leaves gammaValue and both gamma grids as they were.
                LogEntry.WriteInfo(string.Format(StringPool.GetString54(), e)); //写进日志
            }
        }

        /// <summary>
        /// 更新菜单参数
        /// </summary>
        void UpdateSelectionPanel()
        {
            // Each control is touched only if it exists. The CR panel and the VR panel are always
            // shown opposite to each other.
            if (crSettingsPanel != null)
            {
                crSettingsPanel.Visibility = isVR ? Visibility.Collapsed : Visibility.Visible;
            }

            if (vrSettingsPanel != null)
            {
                vrSettingsPanel.Visibility = isVR ? Visibility.Visible : Visibility.Collapsed;
            }

            if (vrColumn != null)
            {
                // Hidden, unlike Collapsed, keeps the column's space in the grid layout for CR
                // scenes.
                vrColumn.Visibility = isVR ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// 加载发布浏览图片
        /// </summary>
        void UpdateClientADShow()
        {
            // Falls back to a fixed image URL when the client returns null or an empty string.
            string AD_URL = ClientHandler.GetADUrl();
            if (string.IsNullOrEmpty(AD_URL))
            {
                AD_URL = StringPool.GetString57();
            }
            adImage.Source = CommonUtils.UrlToImage(AD_URL);
        }

        /// <summary>
        /// 更新客户端加速模式信息
        /// </summary>
        void UpdateClientSpeedRenderModeShow()
        {
            // Runs on every refresh. A null or empty result leaves the panel's existing buttons
            // and SelectedMode untouched.
            speedMode = ClientHandler.GetSpeedMode();
            // 处理API返回的渲染模式
            if (speedMode == null || speedMode.Count <= 0)
            {
                LogEntry.WriteInfo(StringPool.GetString58()); //写进日志
            }
            else
            {
                speedModePanel.Children.Clear();
                foreach (var mode in speedMode)
                {
                    // The entry with displayOrder 2 starts selected. If several match, the last
                    // one becomes SelectedMode; if none match, SelectedMode keeps its earlier
                    // value.
                    var rbimg = new RadioButtonWithImage { id = mode.id, Label = mode.name, ImagePath = mode.staticResourceUrl, IsSelected = mode.displayOrder == 2 };
                    if (rbimg.IsSelected)
                    {
                        SelectedMode = rbimg;
                    }
                    // Each button's Click goes through CheckBox_Checked into ModelChecked, with
                    // the button as sender.
                    rbimg.Click += CheckBox_Checked;
                    speedModePanel.Children.Add(rbimg);
                }
            }
        }

        /// <summary>
        /// 更新配置信息
        /// </summary>
        void UpdateConfigs()
        {
            //更新客户端版本配置
            string version = Convert.ToString(RegistryOperator.ReadeRgistryValue(StringPool.GetString59(), StringPool.GetString60()));
            // Both values come from the same registry key under different value names.
            // Convert.ToString turns a null result into an empty string rather than null.
            ThirdPart = Convert.ToString(RegistryOperator.ReadeRgistryValue(StringPool.GetString59(), StringPool.GetString61()));
            // RenderString is the first argument to every ini read and write, so each renderer
            // family and each version keeps its own saved choices. It is built once ThirdPart has
            // been read, so start-up and refresh use the same section.
            RenderString = isVR ? StringPool.GetString56() + MaxVersion + ThirdPart : StringPool.GetString55() + MaxVersion + ThirdPart;
            // The label joins a fixed prefix, a family label chosen by isVR and the registry
            // version.
            versionTextBlock.Text = StringPool.GetString62() + (isVR ? StringPool.GetString64() : StringPool.GetString63()) + version;

            LogEntry.WriteInfo(StringPool.GetString65()); //写进日志
        }

        /// <summary>
        /// 读取ini文件值并更新
        /// </summary>
        void UpdateConfigWithFile()
        {
            // All reads share one try block. The first value that is missing or fails to parse
            // throws, every later read in that branch is skipped, and the catch only logs.
            try
            {
                if (isVR)
                {
                    // Order matters inside the branch. A failure at, say, the render-mode id
                    // leaves the gamma slider restored but everything after it at its seeded
                    // value.
                    vrGammaSlider.Value = double.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString66()));
                    bool ischeckedUsePhotonRenderingBuffer = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString67()));
                    int renderModeId = int.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString68()));
                    // Looks for the button whose id matches the saved id and moves the selection
                    // to it, deselecting the previous SelectedMode. With no match, the default
                    // picked in UpdateClientSpeedRenderModeShow stays.
                    var rbluts = speedModePanel.Children.OfType<RadioButtonWithImage>();

                    foreach (var r in rbluts)
                    {
                        if (r.id == renderModeId)//根据上次选择的渲染类型框选生效
                        {
                            if (SelectedMode != null)
                                SelectedMode.IsSelected = false;
                            r.IsSelected = true;
                            SelectedMode = r;
                            break;
                        }
                    }
                    renderModeCombo.SelectedIndex = int.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString69()));
                    vrAoRadiusSlider.Value = double.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString70()));
                    vrAoGrid.IsEnabled = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString71()));
                    vrAoSubdivSlider.Value = double.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString72()));
                    vrComposeCheckBox.IsChecked = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString73()));
                    vrRgbCheckBox.IsChecked = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString74()));
                    vrAoCheckBox.IsChecked = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString75()));
                    vrMtlCheckBox.IsChecked = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString76()));
                    // The saved photon-buffer flag wins over the saved mode. The button is
                    // deselected but SelectedMode still refers to it, so submit does not treat it
                    // as chosen.
                    if (ischeckedUsePhotonRenderingBuffer && SelectedMode != null)//物理加速选中时取消渲染模式选中
                    {
                        SelectedMode.IsSelected = false;
                    }
                    // Set last in the branch; a failed earlier read leaves it unchecked as
                    // LoadInitValue set it.
                    selectAllCheckBox.IsChecked = ischeckedUsePhotonRenderingBuffer;
                }
                else
                {
                    // The CR branch reads its own keys but matches the saved mode id by the same
                    // rule as VR.
                    int renderModeId = int.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString77()));
                    var rbluts = speedModePanel.Children.OfType<RadioButtonWithImage>();

                    foreach (var r in rbluts)
                    {
                        if (r.id == renderModeId)//根据上次选择的渲染类型框选生效
                        {
                            if (SelectedMode != null)
                                SelectedMode.IsSelected = false;
                            r.IsSelected = true;
                            SelectedMode = r;
                            break;
                        }
                    }
                    crGammaSlider.Value = double.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString78()));
                    bool ischeckedUsePhotonRenderingBuffer = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString79()));
                    renderModeCombo.SelectedIndex = int.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString80()));
                    crAoGrid.IsEnabled = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString81()));
                    crAoRadiusSlider.Value = double.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString82()));
                    crAoSubdivSlider.Value = double.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString83()));
                    crComposeCheckBox.IsChecked = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString84()));
                    crRgbCheckBox.IsChecked = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString85()));
                    crAoCheckBox.IsChecked = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString86()));
                    crMtlCheckBox.IsChecked = bool.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString87()));
                    // The ini file stores time in seconds, because submit writes time × 3600.
                    // Dividing by 3600 brings it back to the hours the slider shows, for example
                    // 5400 → 1.5.
                    timeSlider.Value = double.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString88())) / 3600;
                    iterationSlider.Value = double.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString89()));
                    noiseSlider.Value = double.Parse(iniFilesOperator.IniReadvalue(RenderString, StringPool.GetString90()));
                    if (ischeckedUsePhotonRenderingBuffer && SelectedMode != null)//物理加速选中时取消渲染模式选中
                    {
                        SelectedMode.IsSelected = false;
                    }
                    selectAllCheckBox.IsChecked = ischeckedUsePhotonRenderingBuffer;
                }
            }
            catch (Exception e)
            {
                string message = StringPool.GetString91();
                LogEntry.WriteInfo(message + e.ToString());
            }
            // Runs even after a failed read. Each AO grid's enabled state then matches its
            // checkbox, overriding the AO-grid value read from the file.
            if (isVR)
            {
                vrAoGrid.IsEnabled = vrAoCheckBox.IsChecked == true;
            }
            else
            {
                crAoGrid.IsEnabled = crAoCheckBox.IsChecked == true;
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // When the mouse goes down anywhere outside the focused element, logical focus moves
            // to the window itself. The text box being edited then raises LostFocus, and its
            // normalising handlers run before the click reaches its target.
            var focusedElement = FocusManager.GetFocusedElement(this);
            if (focusedElement != null && !focusedElement.IsMouseOver)
            {
                FocusManager.SetFocusedElement(this, this);
            }
            base.OnPreviewMouseDown(e);
        }


        /// <summary>
        /// 鼠标左键按下拖动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, which this event guarantees.
            DragMove();
        }


        private void CloseButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)//窗口关闭操作
        {
            Close();
        }

        private void Border_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops it bubbling to an enclosing scroll viewer, so
            // focusing a child does not scroll the view.
            e.Handled = true;
        }


        /// <summary>
        /// 点击广告图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClientHandler.JumpUrl();
        }

        /// <summary>
        /// 重新加载全部数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the constructor, this skips the startup size check and the DataContext
            // assignment. UpdateClientSpeedRenderModeShow rebuilds the mode buttons before
            // UpdateConfigWithFile reselects among them.
            UpdateBasicConfig();
            LoadInitValue();
            ResolveScene();
            UpdateSelectionPanel();
            UpdateClientADShow();
            UpdateClientSpeedRenderModeShow();
            UpdateConfigs();
            UpdateConfigWithFile();
            LogEntry.WriteInfo(StringPool.GetString92());
        }

        /// <summary>
        /// 全选或取消全选相机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllCameras_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                // Acts only when the sender is a CheckBox. With no cameras nothing changes;
                // otherwise every row takes the IsAllSelected value.
                if (CameraItems.Count < 1) return;
                foreach (var item in CameraItems)
                {
                    item.IsSelected = IsAllSelected;
                }
            }
        }

        /// <summary>
        /// 当窗体大小改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// 切换相机锁定图标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LockImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            if (image != null)
            {
                var cameraItem = image.DataContext as CameraItem;
                if (cameraItem != null)
                {
                    // Toggles between two image paths: a path containing one marker string
                    // switches to the first alternative, and anything else to the second. The
                    // row's item is found through the image's DataContext.
                    cameraItem.LockImagePath = cameraItem.LockImagePath.Contains(StringPool.GetString95()) ? StringPool.GetString97() : StringPool.GetString96();
                }
            }
        }

        /// <summary>
        /// 鼠标双击文本框失去焦点时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textlable_LostFocus(object sender, RoutedEventArgs e)
        {
            //处理双击文本框失去焦点时
            if (sender is TextBox)
            {
                var textBox = sender as TextBox;
                //确保始终是整数字符串
                if (string.IsNullOrEmpty(textBox.Text) || Regex.IsMatch(textBox.Text, StringPool.GetString104()))
                {
                    textBox.Text = StringPool.GetString94();
                }

                if (!string.IsNullOrEmpty(textBox.Text) && textBox.Text.EndsWith(StringPool.GetString105()))
                {
                    string newText = textBox.Text.Remove(textBox.Text.Length - 1);
                    if (string.IsNullOrEmpty(newText))
                    {
                        textBox.Text = StringPool.GetString94();
                    }
                    else
                    {
                        textBox.Text = newText;
                    }
                }
            }
        }

        /// <summary>
        /// 文本框失去焦点时恢复只读并确保为整数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void labelcounts_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox textBox = sender as TextBox;
                // Returns the box to read-only before validating it.
                textBox.IsReadOnly = true;
                int value;
                // int.TryParse fails on empty, non-numeric or out-of-range text (above
                // 2147483647), and each of these resets the box.
                if (!int.TryParse(textBox.Text, out value))
                {
                    // 如果转换失败，将文本设置为 "0"
                    textBox.Text = StringPool.GetString94();
                }
            }
        }

        //选择加速渲染模式
        private void ModelChecked(object sender, RoutedEventArgs e)
        {
            //更改UI界面
            try
            {
                // SelectedMode takes the cast result even when the cast fails, so a sender that is
                // not a mode button sets it to null.
                RadioButtonWithImage checkbox = sender as RadioButtonWithImage;
                SelectedMode = checkbox;
                if (checkbox != null)
                {
                    // Also called from setup and from PhotonModeFeja_Unchecked, not only from
                    // clicks, so the button is made selected here.
                    if (!checkbox.IsSelected)
                    {
                        checkbox.IsSelected = true;
                    }
                    string change_comBoxPhotonMethod = checkbox.Label;
                    LogEntry.WriteInfo(StringPool.GetString106() + change_comBoxPhotonMethod); //写进日志
                    // The scene size is read before the panels change, for the 4 GiB test below.
                    var sizelimitBeforeSelectd = CommonUtils.GetFileSize(SceneFilePath);
                    // Each init call acts on one family only: speedModePhotonInit on CR scenes,
                    // photonProportionInit on VR scenes.
                    speedModePhotonInit(change_comBoxPhotonMethod);
                    photonProportionInit(change_comBoxPhotonMethod);
                    int vSpeedMode = checkbox.id;
                    // The key combines a family tag with the mode id, so each family and mode has
                    // its own don't-show-again flag. An empty result means the flag was never
                    // written.
                    var messageValu = iniFilesOperator.IniReadvalue(RenderString, string.Format(StringPool.GetString107(), isVR ? StringPool.GetString109() : StringPool.GetString108(), vSpeedMode));
                    // Expects speedMode to be filled; if it is null, the exception lands in the
                    // catch below and the rest of the method is skipped.
                    foreach (var item in speedMode)
                    {
                        if (item.id == vSpeedMode)
                        {
                            DateTime date1;
                            // A frameEndTime that fails to parse leaves date1 at
                            // DateTime.MinValue.
                            DateTime.TryParse(item.frameEndTime, out date1);//活动截止时间

                            priceTextBlock.Text = item.priceDescribe;
                            LogEntry.WriteInfo(string.Format(StringPool.GetString110(), item.priceDescribe, item.id)); //写进日志
                            // The promo dialog needs frameStatus 1, a DateCompareNow result of 0
                            // or more, and no stored flag. Only this case breaks out early;
                            // otherwise the loop goes on through the remaining modes after setting
                            // the price.
                            if (item.frameStatus == 1 && CommonUtils.DateCompareNow(date1) >= 0 && string.IsNullOrEmpty(messageValu))
                            {
                                CustomMessageBoxResult messageBoxResult = CustomMessageBox.ShowWithCheckBox(item.frameContent, item.name);
                                if (messageBoxResult == CustomMessageBoxResult.OK)
                                {
                                    //保存不再提示到ini文件中
                                    iniFilesOperator.IniWritevalue(RenderString, string.Format(StringPool.GetString107(), isVR ? StringPool.GetString109() : StringPool.GetString108(), vSpeedMode), StringPool.GetString111());
                                }
                                break;
                            }
                        }
                    }
                    // The logged test is the same threshold used below: 4 × 1073741824 =
                    // 4294967296 bytes.
                    LogEntry.WriteInfo(string.Format(StringPool.GetString112(), change_comBoxPhotonMethod, sizelimitBeforeSelectd, sizelimitBeforeSelectd >= 4L * standardOriginalFilesizelimit, !isVR)); //写进日志

                    // On CR only: choosing one of two specific modes for a scene of 4294967296
                    // bytes or more offers a switch. OK selects the button whose label matches a
                    // third fixed label; Cancel keeps the choice. If no label matches,
                    // SelectedMode stays on the clicked button.
                    if (!isVR && !string.IsNullOrEmpty(change_comBoxPhotonMethod) && (change_comBoxPhotonMethod == StringPool.GetString113() || change_comBoxPhotonMethod == StringPool.GetString114()) && sizelimitBeforeSelectd >= 4L * standardOriginalFilesizelimit)
                    {
                        LogEntry.WriteInfo(StringPool.GetString115()); //写进日志
                        var messageBoxResult = CustomMessageBox.ShowOkCancel(CRUnoptimizedTips, StringPool.GetString116());
                        if (messageBoxResult == CustomMessageBoxResult.OK)
                        {
                            var checkBoxAll = speedModePanel.Children.OfType<RadioButtonWithImage>();
                            foreach (var ck in checkBoxAll)
                            {
                                if (ck.Label == StringPool.GetString117())
                                {
                                    ck.IsSelected = true;
                                    SelectedMode = ck;
                                    break;
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ee)
            {
                // Any failure, such as a null ini reader or a null speedMode, is only logged, so
                // the panels may be left partly updated.
                LogEntry.WriteInfo(StringPool.GetString118() + ee.ToString());
            }
        }

        //选择方案，更新corona面板
        private void speedModePhotonInit(string val)
        {
            if (!isVR)
            {
                // One plan name locks the three CR sliders at fixed values (0.1 hours, 30
                // iterations, noise 0) and dims their grids to 0.4. Any other name unlocks them.
                if (val == StringPool.GetString119())
                {
                    timeSlider.Value = 0.1;
                    iterationSlider.Value = 30;
                    noiseSlider.Value = 0;
                    timeGrid.IsEnabled = false;
                    timeGrid.Opacity = 0.4;
                    iterationGrid.IsEnabled = false;
                    iterationGrid.Opacity = 0.4;
                    noiseGrid.IsEnabled = false;
                    noiseGrid.Opacity = 0.4;
                }
                else
                {
                    // With time back at 0, a CR submit stops at the render-time check until the
                    // user enters a positive time.
                    timeSlider.Value = 0;
                    timeGrid.IsEnabled = true;
                    timeGrid.Opacity = 1;
                    iterationGrid.IsEnabled = true;
                    iterationGrid.Opacity = 1;
                    noiseGrid.IsEnabled = true;
                    noiseGrid.Opacity = 1;
                }
            }
        }

        //根据方案设置vray光子占比
        private void photonProportionInit(string val)
        {
            if (isVR)
            {
                // The plan's fixed proportion, or -1 when the plan has none.
                giVrayScaleValue = VipScheme.GetParamsVRayPhotonProportion(val);
                if (giVrayScaleValue != -1f)
                {
                    LogEntry.WriteInfo(string.Format(StringPool.GetString120(), giVrayScaleValue));
                    // A fixed proportion disables the radios, so the user cannot override the
                    // plan's value.
                    photonProportionGrid.IsEnabled = false;
                    // The value is formatted and compared with the same four labels that
                    // LostRadioButton_Checked maps to 1, 0.75, 0.5 and 0.25. A value matching none
                    // of them shows the full radio, while giVrayScaleValue keeps the plan's own
                    // number.
                    string proportion = string.Format(StringPool.GetString121(), giVrayScaleValue);
                    LogEntry.WriteInfo(StringPool.GetString122() + proportion);
                    if (proportion == StringPool.GetString123())
                    {
                        photonFullRadio.IsChecked = true;
                    }
                    else if (proportion == StringPool.GetString124())
                    {
                        photonThreeQuarterRadio.IsChecked = true;
                    }
                    else if (proportion == StringPool.GetString125())
                    {
                        photonHalfRadio.IsChecked = true;
                    }
                    else if (proportion == StringPool.GetString126())
                    {
                        photonQuarterRadio.IsChecked = true;
                    }
                    else
                    {
                        photonFullRadio.IsChecked = true;
                    }
                }
                else
                {
                    // Without a fixed proportion the user may choose, starting from full size, 1.
                    photonProportionGrid.IsEnabled = true;
                    photonFullRadio.IsChecked = true;
                    giVrayScaleValue = 1f;
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Attached to every mode button's Click in UpdateClientSpeedRenderModeShow.
            ModelChecked(sender, e);
        }


        /// <summary>
        /// 不能输入数字以外的字符
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void neptune_number_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled rejects the typed text, so the pattern describes what is refused,
            // not what is allowed.
            e.Handled = new Regex(StringPool.GetString127()).IsMatch(e.Text);
        }

        /// <summary>
        /// 第一个字符不能是0
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern rejects characters first. The text as it would read after inserting at
            // the caret is then checked, and a result longer than one character that starts with
            // the default text is refused as well.
            e.Handled = new Regex(StringPool.GetString93()).IsMatch(e.Text);
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                string newText = textBox.Text.Insert(textBox.CaretIndex, e.Text);

                if (newText.Length > 1 && newText.StartsWith(StringPool.GetString94()))
                {
                    e.Handled = true; // 阻止输入
                }
            }
        }

        /// <summary>
        /// 第一个字符不能是0
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxVray_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same two checks as TextBox_PreviewTextInput, in a separate handler.
            e.Handled = new Regex(StringPool.GetString93()).IsMatch(e.Text);
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                string newText = textBox.Text.Insert(textBox.CaretIndex, e.Text);

                if (newText.Length > 1 && newText.StartsWith(StringPool.GetString94()))
                {
                    e.Handled = true; // 阻止输入
                }
            }
        }

        /// <summary>
        /// 按下Enter键时更新绑定的值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 用户按下Enter键，将文本框中的值转换为数值并赋给进度条
            if (e.Key == Key.Enter)
            {
                // 强制更新文本框的输入值
                Keyboard.ClearFocus();
                // UpdateSource pushes the text into the bound property at once, without waiting
                // for the binding's own trigger. Boxes without a Text binding stop here after
                // losing keyboard focus.
                var bindingExpression = ((TextBox)sender).GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression == null) { return; }
                bindingExpression.UpdateSource();
            }
        }

        /// <summary>
        /// 选中复选框时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotonModeFeja_Checked(object sender, RoutedEventArgs e)
        {
            //更改选择渲染加速模式面板为不可编辑模式
            if (SelectedMode != null)
            {
                // Switches to the plan path. The button is deselected but SelectedMode still
                // points to it, the mode panel is disabled, the plan combo is enabled and the
                // price text is cleared, so submit reads renderModeCombo.Text.
                SelectedMode.IsSelected = false;
            }
            speedModePanel.IsEnabled = false;
            renderModeCombo.IsEnabled = true;
            priceTextBlock.Text = StringPool.GetString14();
            speedModePhotonInit(StringPool.GetString14());
        }

        /// <summary>
        /// 反选复选框时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhotonModeFeja_Unchecked(object sender, RoutedEventArgs e)
        {
            speedModePanel.IsEnabled = true;
            // Switches back to the mode path. The combo selection is cleared, the photon radios
            // are reset to full, and ModelChecked reruns for the remembered button so the price
            // text and panels follow it again.
            renderModeCombo.SelectedIndex = -1;
            renderModeCombo.IsEnabled = false;
            photonProportionGrid.IsEnabled = true;
            photonFullRadio.IsChecked = true;
            if (SelectedMode != null)
                ModelChecked(SelectedMode, e);
        }

        private void VrAoCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            vrAoGrid.IsEnabled = true;
        }

        private void VrAoCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            vrAoGrid.IsEnabled = false;
        }

        private void CrAoCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            crAoGrid.IsEnabled = true;
        }

        private void CrAoCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            crAoGrid.IsEnabled = false;
        }

        private void LostRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // 获取当前点击RadioButton的Content值
            var radioButton = sender as RadioButton;
            // Expects a RadioButton sender. Content that matches none of the four labels, or is
            // not a string, leaves giVrayScaleValue unchanged.
            object content = radioButton.Content;
            switch (content as string)
            {
                case string text when text == StringPool.GetString123():
                    giVrayScaleValue = 1f;
                    break;
                case string text when text == StringPool.GetString124():
                    giVrayScaleValue = 0.75f;
                    break;
                case string text when text == StringPool.GetString125():
                    giVrayScaleValue = 0.5f;
                    break;
                case string text when text == StringPool.GetString126():
                    giVrayScaleValue = 0.25f;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// 打开渲染器插件设置窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClientSettingWindow(object sender, RoutedEventArgs e)
        {
            // The Closed handler nulls the field, so each opening builds a new window and attaches
            // ButtonClicked and Closed to it once. ShowDialog blocks until the window closes.
            if (maxFileRendererSettingWindow == null)
            {
                maxFileRendererSettingWindow = new MaxFileRendererSettingWindow();
                maxFileRendererSettingWindow.Owner = this;
                maxFileRendererSettingWindow.Topmost = true;
                maxFileRendererSettingWindow.ButtonClicked += SettingRenderer_Click;
                maxFileRendererSettingWindow.Closed += MaxFileRendererSettingWindow_Closed;
            }

            maxFileRendererSettingWindow.ShowDialog();
        }

        private void MaxFileRendererSettingWindow_Closed(object sender, EventArgs e)
        {
            maxFileRendererSettingWindow = null;
        }

        private void SettingRenderer_Click(object sender, ButtonClickEventArgs e)
        {
            // A null or empty selection changes nothing and leaves the plugin text and radios as
            // they were.
            if (e.SelectedPlugin != null && e.SelectedPlugin.Count != 0)
            {
                //只要操作后的界面发生改变就进行设置
                filePluginRadio.IsChecked = true;

                string result = MaxVersion + StringPool.GetString128();
                //多个插件选择
                LogEntry.WriteInfo(string.Format(StringPool.GetString129(), e.SelectedPlugin.Count));
                // The list is cleared in place, so the same object, which submit sends as plugins,
                // now holds only the user's picks.
                avaliablelist.Clear();
                foreach (string item in e.SelectedPlugin)
                {
                    var plugins = new PluginInfo();
                    // Each entry must contain a space. The part before the first space is the
                    // name, and the part after it, up to any next space, is the version; for
                    // example "PluginA 2.1" gives name PluginA and version 2.1.
                    plugins.version = item.Split(' ')[1];
                    plugins.name = item.Split(' ')[0];
                    plugins.originalVersion = StringPool.GetString14();
                    avaliablelist.Add(plugins);
                    // The summary starts with MaxVersion and a fixed separator, followed by each
                    // entry with a fixed suffix.
                    result = result + item + StringPool.GetString130();//被选中的插件
                }

                filePluginText.Text = result;//选中后都会更新
            }
        }

        /// <summary>
        /// 监测是否改变了choose集合方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VipSelectionComBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, with no added items, resets speedRenderName and stops.
            if (e.AddedItems == null || !(e.AddedItems.Count > 0))
            {
                speedRenderName = StringPool.GetString14();
                LogEntry.WriteInfo(StringPool.GetString131()); //写进日志
                return;
            }
            speedRenderName = Convert.ToString(e.AddedItems[0]);
            if (string.IsNullOrEmpty(speedRenderName))
            {
                speedRenderName = StringPool.GetString14();
                LogEntry.WriteInfo(StringPool.GetString131()); //写进日志
            }
            else
            {
                LogEntry.WriteInfo(StringPool.GetString132() + speedRenderName);
                // Asks the client whether the scene at SceneFilePath fits the plan, passing the
                // scheme id as text and 0 as the last argument. A refusal only shows a message:
                // the combo keeps the plan and speedRenderName stays set.
                var filedatablought = ClientHandler.GetFileSizeLimit(SceneFilePath, Convert.ToString(VipScheme.GetParamsSchemeID(speedRenderName)), 0);
                if (!filedatablought)
                {
                    LogEntry.WriteInfo(StringPool.GetString133());
                    CustomMessageBox.ShowOk(OptimizationLimitedTips, StringPool.GetString7());
                }
                else
                {
                    //获取对应渲染模式下的倍数
                    speedRateLimit = VipScheme.GetParamsSpeedRateLimition(speedRenderName);
                    LogEntry.WriteHTTPInfo(StringPool.GetString134()); //写进日志
                    photonProportionInit(speedRenderName);
                }
            }
        }

        /// <summary>
        /// 选择corona渲染输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChooseCrOutput_Click(object sender, RoutedEventArgs e)
        {
            // SetRenderOutput lets the analyzer change the output. Reading it back afterwards
            // shows the current value whether or not it changed.
            analyzer.SetRenderOutput();
            string output = analyzer.GetRenderOutput();
            crOutputExtBox.Text = Path.GetExtension(output).ToUpper();
        }

        /// <summary>
        /// 选择vray渲染输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChooseVrOutput_Click(object sender, RoutedEventArgs e)
        {
            analyzer.SetRenderOutput();
            string output = analyzer.GetRenderOutput();
            vrOutputExtBox.Text = Path.GetExtension(output).ToUpper();
        }

        /// <summary>
        /// 打开LUT文件列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenEditFileListWindow(object sender, RoutedEventArgs e)
        {
            if (editfildListWindownew == null)
            {
                editfildListWindownew = new EditFileListWindow();
                editfildListWindownew.Owner = this;
                editfildListWindownew.Topmost = true;
                editfildListWindownew.Closed += editWindow_Closed;
                editfildListWindownew.OKButtonClicked += editfildWindow_Click;
                // The LUT paths are copied only into a newly built window. Since closing nulls the
                // field, each reopen starts again from VRLutFilesList, and edits not confirmed
                // with OK are not kept.
                if (VRLutFilesList?.Count > 0)
                {
                    foreach (var path in VRLutFilesList)
                    {
                        editfildListWindownew.ListS.Add(path);
                    }
                }
            }

            editfildListWindownew.ShowDialog();
        }

        private void editWindow_Closed(object sender, EventArgs e)
        {
            editfildListWindownew = null;
        }

        /// <summary>
        /// 确认保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editfildWindow_Click(object sender, OKButtonClickEventArgs e)
        {
            // Replaces the list rather than merging into it. A null or empty collection leaves no
            // LUT files, and the count box then shows 0.
            VRLutFilesList.Clear();
            ObservableCollection<string> collection = e.AddedFiles;
            if (collection == null || collection?.Count == 0) { }
            else
            {
                VRLutFilesList.AddRange(new List<string>(collection));
            }
            lutCountTextBox.Text = Convert.ToString(VRLutFilesList.Count);
        }

        /// <summary>
        /// 打开光子参数设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickOpenPhotonModeSet(object sender, MouseButtonEventArgs e)
        {
            if (photonModeSettingWindow == null)
            {
                // The row index comes from the DataGridRow that contains the clicked text box. A
                // value of -1 means no row was found, and no window opens.
                var idx = -1;
                var senderObj = sender as TextBox;
                if (senderObj != null)
                {
                    var parentObj = CommonUtils.FindParent<DataGridRow>(senderObj);
                    if (parentObj != null)
                    {
                        idx = parentObj.GetIndex();
                    }
                }
                if (idx == -1)
                {
                    LogEntry.WriteInfo(StringPool.GetString98()); //写进日志
                    return; //没有选择相机
                }
                // CurrentCamera and idx are captured by the save handler, so saved values go to
                // the clicked item itself, not to whatever row later holds that index.
                var CurrentCamera = CameraItems[idx];
                photonModeSettingWindow = new PhotonModeSettingWindow();
                photonModeSettingWindow.Owner = this;
                photonModeSettingWindow.Topmost = true;
                photonModeSettingWindow.SaveButtonClicked += (object s, SaveButtonClickEventArgs e1) =>
                {
                    if (idx == -1)
                    {
                        LogEntry.WriteInfo(StringPool.GetString252()); //写进日志
                        return; //没有选择相机
                    }
                    LogEntry.WriteInfo(string.Format(StringPool.GetString253(), idx)); //写进日志
                    LogEntry.WriteInfo(StringPool.GetString99() + e1.Irradiance + StringPool.GetString100() + e1.LightCache);
                    CurrentCamera.irradiance = e1.Irradiance;
                    CurrentCamera.lightCache = e1.LightCache;
                    // photonMode becomes 1 when either irradiance or light-cache text is given,
                    // and 2 when both are empty. Submit scales the GI size only for mode 2.
                    if (!string.IsNullOrEmpty(e1.Irradiance) || !string.IsNullOrEmpty(e1.LightCache))
                    {
                        CurrentCamera.photonMode = 1;//自定义
                    }
                    else
                    {
                        CurrentCamera.photonMode = 2;//默认
                    }
                    if (senderObj == null)
                    {
                        LogEntry.WriteInfo(StringPool.GetString254()); //写进日志
                    }
                };
                photonModeSettingWindow.Closed += photonModeSettingWindow_Closed;
                photonModeSettingWindow.setCameraName(CurrentCamera.camera);
            }
            photonModeSettingWindow.ShowDialog();
        }

        private void photonModeSettingWindow_Closed(object sender, EventArgs e)
        {
            photonModeSettingWindow = null;
        }

        /// <summary>
        /// 提交渲染
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void settingRenderer_Button_Click(object sender, RoutedEventArgs e)
        {
            LogEntry.WriteInfo(string.Format(StringPool.GetString135(), CommonUtils.GetCurrentMillisSecond()));
            // The clicked button is disabled and relabelled while submitting. Each early return
            // below restores startRenderButton only when its message box returns OK.
            var button = sender as Button;
            if (button != null)
            {
                button.Content = jobsubbmittingtips;
                button.IsEnabled = false;
                LogEntry.WriteInfo(string.Format(StringPool.GetString136(), CommonUtils.GetCurrentMillisSecond()));
            }

            CustomMessageBoxResult result;
            var mode = false;
            // mode is true for the speed-mode path: a remembered button that is still selected.
            // Without one, empty plan combo text stops the submit; any other text takes the plan
            // path.
            if (SelectedMode != null && SelectedMode.IsSelected)
            {
                mode = true;
            }
            else if (string.IsNullOrEmpty(renderModeCombo.Text) && (SelectedMode == null || !SelectedMode.IsSelected))
            {
                result = CustomMessageBox.ShowOk(UnselectRenderModeOrOptimizattion, StringPool.GetString7());
                LogEntry.WriteInfo(StringPool.GetString137()); //写进日志
                if (result == CustomMessageBoxResult.OK)
                {
                    startRenderButton.IsEnabled = true;
                    startRenderButton.Content = submit;
                }
                return;
            }
            List<CameraInfo> rows = new List<CameraInfo>();
            if (isVR)
            {
                // Each output checkbox becomes 1 or 0; an unset (null) checkbox counts as 0.
                var isOutputRGB = vrRgbCheckBox.IsChecked == true ? 1 : 0;
                var isOutputAO = vrAoCheckBox.IsChecked == true ? 1 : 0;
                var isOutputMaterial = vrMtlCheckBox.IsChecked == true ? 1 : 0;
                var isOutputPSD = vrComposeCheckBox.IsChecked == true ? 1 : 0;
                string aoRadius = Convert.ToString(vrAoRadiusSlider.Value);
                string aoSubdivs = Convert.ToString(vrAoSubdivSlider.Value);
                // pluginType is always set to 1 on this path.
                OriginVRParamInfo.pluginType = 1; //0：无插件渲染，1：需要插件渲染
                OriginVRParamInfo.rgbChannel = isOutputRGB;
                OriginVRParamInfo.aoChannel = isOutputAO;
                OriginVRParamInfo.outputMtlChannel = isOutputMaterial;
                OriginVRParamInfo.custom.compose_psd = isOutputPSD;//合成channel时生效
                // AO radius and subdivisions are written only when AO output is on; otherwise the
                // custom fields keep whatever they held.
                if (vrAoCheckBox.IsChecked == true)
                {
                    OriginVRParamInfo.custom.vr_ao_mat_tex_radius = aoRadius;
                    OriginVRParamInfo.custom.vr_ao_mat_tex_subdivs = aoSubdivs;
                }

                //配置gamma调节
                if (vrGammaGrid.IsEnabled)//文件中有该参数才使用该值
                {
                    OriginVRParamInfo.gamma = (float)vrGammaSlider.Value;
                }

                if (mode)
                {
                    // On the speed-mode path, renderName is the button label and renderRate is the
                    // queue of the first speedMode entry with that name. If no name matches,
                    // renderRate keeps its previous value.
                    OriginVRParamInfo.renderName = SelectedMode.Label;
                    foreach (var item in speedMode)
                    {
                        if (item.name == OriginVRParamInfo.renderName)
                        {
                            OriginVRParamInfo.renderRate = item.queue;
                            break;
                        }
                    }
                    LogEntry.WriteInfo(StringPool.GetString138()); //写进日志
                }
                else
                {
                    OriginVRParamInfo.renderName = renderModeCombo.Text;
                    // On the plan path, one plan name gets a fixed rate of 4, and any other gets
                    // the rate the plan file gives.
                    if (OriginVRParamInfo.renderName == StringPool.GetString119())
                    {
                        OriginVRParamInfo.renderRate = 4;
                    }
                    else
                    {
                        OriginVRParamInfo.renderRate = VipScheme.GetParamsSpeedRateLimition(renderModeCombo.Text);
                    }
                    LogEntry.WriteInfo(StringPool.GetString139()); //写进日志
                }

                foreach (var item in CameraItems)
                {
                    // A plan with a non-zero scheme id may resize every camera, selected or not.
                    // The limited size is written back to the grid item, and the GI scaling below
                    // uses it.
                    if (VipScheme.GetParamsSchemeID(OriginVRParamInfo.renderName) != 0)
                    {
                        var wh = CommonUtils.SchemeLimitWithAndHeight(item.width, item.height, OriginVRParamInfo.renderName);
                        if (wh != null)
                        {
                            item.width = wh[0];
                            item.height = wh[1];
                        }
                    }
                    // For photonMode 2 the GI size is the scaled size, truncated by the int cast:
                    // 1920 × 1080 at 0.75 gives 1440 × 810, and at 0.5 gives 960 × 540. Other
                    // modes use the full size.
                    if (item.photonMode == 2)
                    {
                        item.giHeight = (int)(item.height * giVrayScaleValue);
                        item.giWidth = (int)(item.width * giVrayScaleValue);
                    }
                    else
                    {
                        item.giHeight = item.height;
                        item.giWidth = item.width;
                    }
                    if (item.IsSelected)
                    {
                        // Only selected rows go into the job, copied field by field into new
                        // CameraInfo objects.
                        rows.Add(new CameraInfo() { camera = item.camera, frame = item.frame, width = item.width, height = item.height, panorama = item.panorama, photonMode = item.photonMode, giWidth = item.giWidth, giHeight = item.giHeight, irradiance = item.irradiance, lightCache = item.lightCache });
                    }
                }
                OriginVRParamInfo.rows = rows;
                // If no camera is selected, the submit stops before the scene is saved.
                if (!(OriginVRParamInfo.rows.Count > 0))
                {
                    LogEntry.WriteInfo(StringPool.GetString140()); //写进日志
                    result = CustomMessageBox.ShowOk(noSelectedViewTips, StringPool.GetString7());
                    if (result == CustomMessageBoxResult.OK)
                    {
                        startRenderButton.IsEnabled = true;
                        startRenderButton.Content = submit;
                    }
                    return;
                }

                //发送前设置方案
                if (VipScheme.GetParamsSchemeID(OriginVRParamInfo.renderName) != 0)
                {
                    // The scheme id is recorded and the plan's parameters are applied by name
                    // before SaveMaxFile is called below.
                    OriginVRParamInfo.mc_scheme_id = VipScheme.GetParamsSchemeID(OriginVRParamInfo.renderName);
                    VipScheme.ExcuteParamsByName(OriginVRParamInfo.renderName);
                }

                //配置LUT文件
                if (VRLutFilesList.Count > 0)
                {
                    // Duplicates are removed twice, first within the LUT list and then across the
                    // whole file list. For example, files [x, a] plus LUTs [a, a, b] becomes [x,
                    // a, b].
                    LogEntry.WriteInfo(string.Format(StringPool.GetString141(), VRLutFilesList.Count, VRLutFilesList.Distinct().ToList().Count));
                    OriginVRParamInfo.files.AddRange(VRLutFilesList.Distinct().ToList());
                    OriginVRParamInfo.files = OriginVRParamInfo.files.Distinct().ToList();
                }

                //max渲染输出时配置的名字
                var ResultName = analyzer.GetRenderOutput();
                // Only the file name with extension of the render output is sent.
                OriginVRParamInfo.outputFile = CommonUtils.GetFileNameWithExtention(ResultName);

                // If both plugin radios were checked, the client list wins because it is assigned
                // second.
                if (filePluginRadio.IsChecked == true)
                {
                    OriginVRParamInfo.plugins = avaliablelist;
                }
                if (clientPluginRadio.IsChecked == true)
                {
                    OriginVRParamInfo.plugins = mtpklist;
                }

                // The scene is saved before the size checks. State 1 means success, and
                // targetPath, the saved file, becomes sceneFile and is added to files.
                var rlt = maxScriptFunction.SaveMaxFile();
                if (rlt.state == 1)//保存成功
                {
                    OriginVRParamInfo.sceneFile = rlt.targetPath;
                    OriginVRParamInfo.files.Add(rlt.targetPath);
                    // 获取文件大小
                    long fileSize = CommonUtils.GetFileSize(rlt.targetPath);
                    // The same 6442450944-byte limit as at startup, now applied to the saved file.
                    if (fileSize >= filesizelimit * standardOriginalFilesizelimit)
                    {
                        LogEntry.WriteInfo(StringPool.GetString142()); //写进日志
                        result = CustomMessageBox.ShowOk(string.Format(filesizelimittips, filesizelimit), StringPool.GetString7());
                        if (result == CustomMessageBoxResult.OK)
                        {
                            startRenderButton.IsEnabled = true;
                            startRenderButton.Content = submit;
                        }
                        return;
                    }

                    if (SelectedMode != null)
                    {
                        var SelectedModeString = SelectedMode.Label;
                        LogEntry.WriteInfo(StringPool.GetString106() + SelectedModeString);
                    }

                    // The server check uses whatever speedRenderName holds, which only the plan
                    // combo sets and clears, even on the speed-mode path.
                    var apidata = ClientHandler.GetFileSizeLimit(rlt.targetPath, Convert.ToString(VipScheme.GetParamsSchemeID(speedRenderName)), 0);
                    if (!apidata)
                    {
                        LogEntry.WriteInfo(StringPool.GetString143());
                        result = CustomMessageBox.ShowOk(OptimizationLimitedTips, StringPool.GetString7());
                        if (result == CustomMessageBoxResult.OK)
                        {
                            startRenderButton.IsEnabled = true;
                            startRenderButton.Content = submit;
                        }
                        return;
                    }
                }
                else
                {
                    LogEntry.WriteInfo(StringPool.GetString144()); //写进日志
                    // On a failed save, the message from the save result is shown.
                    result = CustomMessageBox.ShowOk(rlt.msg, StringPool.GetString7());
                    if (result == CustomMessageBoxResult.OK)
                    {
                        startRenderButton.IsEnabled = true;
                        startRenderButton.Content = submit;
                    }
                    return;
                }

                // The renderer field is a fixed prefix followed by the string the scene reports.
                OriginVRParamInfo.renderer = StringPool.GetString145() + maxScriptFunction.GetRendererString();
                // Null fields are left out of the JSON. It is built before the ini writes, so
                // those writes do not change what is sent.
                var Json_RedenerData = JsonConvert.SerializeObject(OriginVRParamInfo, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });//Formatting.Indented缩进，Formatting.None不缩进

                LogEntry.WriteInfo(StringPool.GetString146() + Json_RedenerData); //写进日志
                LogEntry.WriteInfo(StringPool.GetString147() + RenderString); //写进日志
                // Choices are saved for the next UpdateConfigWithFile. A failure is logged and
                // does not stop the submit, and the mode id is written only when a button is
                // remembered.
                try
                {
                    LogEntry.WriteInfo(StringPool.GetString148()); //写进日志
                    if (SelectedMode != null)
                    {
                        iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString68(), string.Format(StringPool.GetString149(), SelectedMode?.id));
                    }
                    LogEntry.WriteInfo(StringPool.GetString150()); //写进日志
                    // The gamma written is the value in the job, which is the scene value or -1
                    // when the gamma grid is disabled.
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString66(), string.Format(StringPool.GetString149(), OriginVRParamInfo.gamma));
                    LogEntry.WriteInfo(StringPool.GetString151()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString67(), string.Format(StringPool.GetString149(), selectAllCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString152()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString69(), string.Format(StringPool.GetString149(), renderModeCombo.SelectedIndex));
                    LogEntry.WriteInfo(StringPool.GetString153()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString154(), string.Format(StringPool.GetString149(), vrAoCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString155()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString156(), string.Format(StringPool.GetString149(), vrAoCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString157()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString70(), string.Format(StringPool.GetString149(), vrAoRadiusSlider.Value));
                    LogEntry.WriteInfo(StringPool.GetString158()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString159(), string.Format(StringPool.GetString149(), vrAoCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString160()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString71(), string.Format(StringPool.GetString149(), vrAoCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString161()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString72(), string.Format(StringPool.GetString149(), vrAoSubdivSlider.Value));
                    LogEntry.WriteInfo(StringPool.GetString162()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString73(), string.Format(StringPool.GetString149(), vrComposeCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString163()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString74(), string.Format(StringPool.GetString149(), vrRgbCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString164()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString75(), string.Format(StringPool.GetString149(), vrAoCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString165()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString76(), string.Format(StringPool.GetString149(), vrMtlCheckBox.IsChecked));
                }
                catch (Exception xp)
                {
                    LogEntry.WriteInfo(string.Format(StringPool.GetString166(), xp));
                }
                // The window closes after the result message whether or not the job was accepted.
                bool issubmit = ClientHandler.SubmitJob(Json_RedenerData);//提交渲染任务
                CustomMessageBox.ShowOk(issubmit ? jobsubmitsuccess : jobsubmiterror, issubmit ? StringPool.GetString168() : StringPool.GetString167());
                Close();
            }
            else
            {
                // CR requires a positive render time before anything else is built. OK on the
                // message puts the caret at the end of the time box and re-enables the start
                // button.
                if (timeSlider.Value <= 0)
                {
                    LogEntry.WriteInfo(StringPool.GetString169()); //写进日志
                    result = CustomMessageBox.ShowOk(renderTimeTips, StringPool.GetString7());
                    if (result == CustomMessageBoxResult.OK)
                    {
                        LogEntry.WriteInfo(StringPool.GetString170()); //写进日志
                        timeTextBox.Focus();
                        timeTextBox.SelectAll();
                        timeTextBox.CaretIndex = timeTextBox.Text.Length;
                        startRenderButton.IsEnabled = true;
                        startRenderButton.Content = submit;
                    }
                    return;
                }
                var rgbChannel = crRgbCheckBox.IsChecked == true ? 1 : 0;
                var aoChannel = crAoCheckBox.IsChecked == true ? 1 : 0;
                var outputMtlChannel = crMtlCheckBox.IsChecked == true ? 1 : 0;
                var outputPSD = crComposeCheckBox.IsChecked == true ? 1 : 0;
                var aoRadius = Convert.ToString(crAoRadiusSlider.Value);
                var aoSubdivs = Convert.ToString(crAoSubdivSlider.Value);
                OriginCRParamInfo.rgbChannel = rgbChannel;
                OriginCRParamInfo.aoChannel = aoChannel;
                OriginCRParamInfo.outputMtlChannel = outputMtlChannel;
                OriginCRParamInfo.custom.compose_psd = outputPSD;
                // pluginType is always set to 1 on the CR path as well.
                OriginCRParamInfo.pluginType = 1;
                if (crAoCheckBox.IsChecked == true)
                {
                    OriginCRParamInfo.custom.cr_ao_mat_tex_radius = aoRadius;
                    OriginCRParamInfo.custom.cr_ao_mat_tex_subdivs = aoSubdivs;
                }
                // As for VR, the slider gamma replaces the copied value only when the grid is
                // enabled.
                if (crGammaGrid.IsEnabled)//gamma
                {
                    OriginCRParamInfo.gamma = (float)crGammaSlider.Value;
                }
                //时
                OriginCRParamInfo.time = (float)(timeSlider.Value * 3600);
                //次数
                OriginCRParamInfo.iteration = (float)iterationSlider.Value;


                // The CR rate rules match the VR ones: the button's queue on the speed-mode path,
                // and 4 or the plan file's rate on the plan path.
                if (mode)
                {
                    OriginCRParamInfo.renderName = SelectedMode.Label;
                    foreach (var item in speedMode)
                    {
                        if (item.name == OriginCRParamInfo.renderName)
                        {
                            OriginCRParamInfo.renderRate = item.queue;
                            break;
                        }
                    }
                    LogEntry.WriteInfo(StringPool.GetString171()); //写进日志

                }
                else
                {
                    OriginCRParamInfo.renderName = renderModeCombo.Text;
                    if (OriginCRParamInfo.renderName == StringPool.GetString119())
                    {
                        OriginCRParamInfo.renderRate = 4;
                    }
                    else
                    {
                        OriginCRParamInfo.renderRate = VipScheme.GetParamsSpeedRateLimition(renderModeCombo.Text);
                    }
                    LogEntry.WriteInfo(StringPool.GetString172()); //写进日志
                }

                // Same resizing as VR, but CR rows carry no GI, irradiance or light-cache fields.
                foreach (var item in CameraItems)
                {
                    if (VipScheme.GetParamsSchemeID(OriginCRParamInfo.renderName) != 0)
                    {
                        var wh = CommonUtils.SchemeLimitWithAndHeight(item.width, item.height, OriginCRParamInfo.renderName);
                        if (wh != null)
                        {
                            item.width = wh[0];
                            item.height = wh[1];
                        }
                    }
                    if (item.IsSelected)
                    {
                        rows.Add(new CameraInfo() { camera = item.camera, frame = item.frame, width = item.width, height = item.height, panorama = item.panorama, photonMode = item.photonMode });
                    }
                }
                OriginCRParamInfo.rows = rows;
                if (OriginCRParamInfo.rows?.Count <= 0)
                {
                    LogEntry.WriteInfo(StringPool.GetString173()); //写进日志
                    result = CustomMessageBox.ShowOk(noSelectedViewTips, StringPool.GetString7());
                    if (result == CustomMessageBoxResult.OK)
                    {
                        startRenderButton.IsEnabled = true;
                        startRenderButton.Content = submit;
                    }
                    return;
                }
                //发送前设置方案
                if (VipScheme.GetParamsSchemeID(OriginCRParamInfo.renderName) != 0)
                {
                    // As for VR, a non-zero scheme id is recorded and the plan is applied before
                    // the scene is saved.
                    OriginCRParamInfo.mc_scheme_id = VipScheme.GetParamsSchemeID(OriginCRParamInfo.renderName);
                    VipScheme.ExcuteParamsByName(OriginCRParamInfo.renderName);
                }

                LogEntry.WriteInfo(StringPool.GetString174());
                var ResultName = analyzer.GetRenderOutput();
                OriginCRParamInfo.outputFile = CommonUtils.GetFileNameWithExtention(ResultName);
                LogEntry.WriteInfo(StringPool.GetString175());

                // As for VR, the client plugin list overrides the file list when both radios are
                // checked.
                if (filePluginRadio.IsChecked == true)
                {
                    OriginCRParamInfo.plugins = avaliablelist;
                }
                if (clientPluginRadio.IsChecked == true)
                {
                    OriginCRParamInfo.plugins = mtpklist;
                }

                LogEntry.WriteInfo(StringPool.GetString176());
                // noiseLevelLimit is sent as text formatted from the slider, and the ini file
                // stores that same text.
                OriginCRParamInfo.noiseLevelLimit = string.Format(StringPool.GetString149(), noiseSlider.Value);
                LogEntry.WriteInfo(StringPool.GetString177());

                // The CR save follows the VR steps: record the saved path, add it to files, then
                // check the 6442450944-byte limit.
                var rlt = maxScriptFunction.SaveMaxFile();
                if (rlt.state == 1)//保存成功
                {
                    OriginCRParamInfo.sceneFile = rlt.targetPath;
                    OriginCRParamInfo.files.Add(rlt.targetPath);
                    // 获取文件大小
                    long fileSize = CommonUtils.GetFileSize(rlt.targetPath);
                    if (fileSize >= filesizelimit * standardOriginalFilesizelimit)
                    {
                        LogEntry.WriteInfo(StringPool.GetString178()); //写进日志
                        result = CustomMessageBox.ShowOk(string.Format(filesizelimittips, filesizelimit), StringPool.GetString179());
                        if (result == CustomMessageBoxResult.OK)
                        {
                            startRenderButton.IsEnabled = true;
                            startRenderButton.Content = submit;
                        }
                        return;
                    }

                    if (SelectedMode != null)
                    {
                        var SelectedModeString = SelectedMode.Label;
                        LogEntry.WriteInfo(string.Format(StringPool.GetString112(), SelectedModeString, fileSize, fileSize >= 4L * standardOriginalFilesizelimit, !isVR));
                        // 4 × 1073741824 = 4294967296 bytes, and the L suffix keeps the product in
                        // long. Here the check uses the saved file. Cancel stops the submit; OK
                        // switches the selection to the matching button, submits with its name
                        // and rate on the speed-mode path, and carries on.
                        if (!string.IsNullOrEmpty(SelectedModeString) && (SelectedModeString == StringPool.GetString113() || SelectedModeString == StringPool.GetString114()) && fileSize >= 4L * standardOriginalFilesizelimit)
                        {
                            LogEntry.WriteInfo(StringPool.GetString180()); //写进日志
                            var messageBoxResult = CustomMessageBox.ShowOkCancel(CRUnoptimizedTips, StringPool.GetString116());
                            if (messageBoxResult == CustomMessageBoxResult.OK)
                            {
                                var checkBoxAll = speedModePanel.Children.OfType<RadioButtonWithImage>();
                                foreach (var ck in checkBoxAll)
                                {
                                    if (ck.Label == StringPool.GetString117())
                                    {
                                        ck.IsSelected = true;
                                        SelectedMode = ck;
                                        // On the plan path only the button selection changes;
                                        // renderName and renderRate stay the plan's.
                                        if (mode)
                                        {
                                            OriginCRParamInfo.renderName = ck.Label;
                                            OriginCRParamInfo.renderRate = speedMode.First(item => item.id == ck.id).queue;
                                        }
                                        break;
                                    }
                                }

                            }
                            else
                            {
                                startRenderButton.IsEnabled = true;
                                startRenderButton.Content = submit;
                                return;
                            }
                        }
                    }
                    // As for VR, the server check passes the saved path and the scheme id of
                    // speedRenderName.
                    var api_data = ClientHandler.GetFileSizeLimit(rlt.targetPath, Convert.ToString(VipScheme.GetParamsSchemeID(speedRenderName)), 0);
                    if (!api_data)
                    {
                        LogEntry.WriteInfo(StringPool.GetString181());
                        result = CustomMessageBox.ShowOk(OptimizationLimitedTips, StringPool.GetString7());
                        if (result == CustomMessageBoxResult.OK)
                        {
                            startRenderButton.IsEnabled = true;
                            startRenderButton.Content = submit;
                        }
                        return;
                    }
                }
                else
                {
                    LogEntry.WriteInfo(StringPool.GetString133()); //写进日志
                    result = CustomMessageBox.ShowOk(rlt.msg, StringPool.GetString7());
                    if (result == CustomMessageBoxResult.OK)
                    {
                        startRenderButton.IsEnabled = true;
                        startRenderButton.Content = submit;
                    }
                    return;
                }

                // A fixed prefix, different from the VR one, is joined to the string the scene
                // reports.
                OriginCRParamInfo.renderer = StringPool.GetString182() + maxScriptFunction.GetRendererString();
                LogEntry.WriteInfo(StringPool.GetString183()); //写进日志

                // Built before the ini writes, with null fields omitted, as on the VR path.
                var Json_RedenerData = JsonConvert.SerializeObject(OriginCRParamInfo, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });//Formatting.Indented缩进，Formatting.None不缩进
                LogEntry.WriteInfo(StringPool.GetString184() + Json_RedenerData); //写进日志
                try
                {
                    LogEntry.WriteInfo(StringPool.GetString185()); //写进日志
                    // The CR keys mirror the VR ones. A failure is logged and the submit goes on.
                    if (SelectedMode != null)
                    {
                        iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString77(), string.Format(StringPool.GetString149(), SelectedMode?.id));
                    }
                    LogEntry.WriteInfo(StringPool.GetString186()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString78(), string.Format(StringPool.GetString149(), OriginCRParamInfo.gamma));
                    LogEntry.WriteInfo(StringPool.GetString187()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString79(), string.Format(StringPool.GetString149(), selectAllCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString188()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString80(), string.Format(StringPool.GetString149(), renderModeCombo.SelectedIndex));
                    LogEntry.WriteInfo(StringPool.GetString189()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString190(), string.Format(StringPool.GetString149(), crAoCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString191()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString192(), string.Format(StringPool.GetString149(), crAoCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString193()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString82(), string.Format(StringPool.GetString149(), crAoRadiusSlider.Value));
                    LogEntry.WriteInfo(StringPool.GetString194()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString195(), string.Format(StringPool.GetString149(), crAoCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString196()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString81(), string.Format(StringPool.GetString149(), crAoCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString197()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString83(), string.Format(StringPool.GetString149(), crAoSubdivSlider.Value));
                    LogEntry.WriteInfo(StringPool.GetString198()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString84(), string.Format(StringPool.GetString149(), crComposeCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString199()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString85(), string.Format(StringPool.GetString149(), crRgbCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString200()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString86(), string.Format(StringPool.GetString149(), crAoCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString201()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString87(), string.Format(StringPool.GetString149(), crMtlCheckBox.IsChecked));
                    LogEntry.WriteInfo(StringPool.GetString202()); //写进日志
                    // time is written in seconds and divided by 3600 when read back.
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString88(), string.Format(StringPool.GetString149(), OriginCRParamInfo.time));
                    LogEntry.WriteInfo(StringPool.GetString203()); //写进日志
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString89(), string.Format(StringPool.GetString149(), OriginCRParamInfo.iteration));
                    LogEntry.WriteInfo(StringPool.GetString204()); //写进日志
                    // A null noise text is written as the fixed fallback string.
                    iniFilesOperator.IniWritevalue(RenderString, StringPool.GetString90(), OriginCRParamInfo.noiseLevelLimit ?? StringPool.GetString14());
                }
                catch (Exception xe)
                {
                    LogEntry.WriteInfo(string.Format(StringPool.GetString205(), xe));
                }

                // As on the VR path, the result message is shown and the window closes whatever
                // the outcome.
                bool issubmit = ClientHandler.SubmitJob(Json_RedenerData);//提交渲染任务
                CustomMessageBox.ShowOk(issubmit ? jobsubmitsuccess : jobsubmiterror, issubmit ? StringPool.GetString168() : StringPool.GetString167());
                Close();
            }

        }
    }
}
