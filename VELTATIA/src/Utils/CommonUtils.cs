using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq; 
using VELTATIA.widget;
using fendeLin.maxScripts;
using fendeLin;
using System.IO; 
namespace VELTATIA.Utils
{
    /// <summary>
    /// Static helpers shared by the plug-in panel. Most of them catch their own failures and return
    /// null, 0 or an empty string instead of throwing.
    /// </summary>
    public class CommonUtils
    {
        /// <summary>
        /// Returns null instead of throwing when the URI cannot be built or loading fails, so
        /// callers must null-check. new Uri requires an absolute path or URI.
        /// </summary>
        public static BitmapImage UrlToImage(string path)
        {
            BitmapImage bg = new BitmapImage();
            try
            {
                bg.BeginInit();
                bg.UriSource = new Uri(path);
                bg.EndInit();
            }
            catch (Exception ex)
            {
                Debug.Print("图片读取失败：" + ex.Message);
                return null;
            }
            return bg;
        }

        /// <summary>
        /// Starts from the parent, so the child itself is never returned even if it is a T. Returns
        /// the nearest ancestor of type T, or null at the root.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
                return null;

            T parentT = parent as T;
            if (parentT != null)
                return parentT;

            return FindParent<T>(parent);
        }

        /// <summary>
        /// Depth-first search in child order; the first element whose Name matches decides the
        /// result.
        /// </summary>
        public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                if (child != null && child.Name == name)
                    return child as T;
                else
                {
                    T result = FindVisualChildByName<T>(VisualTreeHelper.GetChild(parent, i), name);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first selected RadioButtonWithImage in collection order and skips elements
        /// of any other type. Returns null if none is selected.
        /// </summary>
        public static RadioButtonWithImage GetSelectedRadioButton(System.Windows.Controls.UIElementCollection elements)
        {
            foreach (var element in elements)
            {
                var radioButton = element as RadioButtonWithImage;
                if (radioButton != null && radioButton.IsSelected)
                {
                    return radioButton;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares against today's midnight, so any time later today counts as greater. For
        /// example, today 00:00 gives 0 and today 09:00 gives a positive result.
        /// </summary>
        public static int DateCompareNow(DateTime date)
        {
            LogEntry.WriteInfo($"传入日期：{date}   当前日期{DateTime.Now.Date}");
            int flag = DateTime.Compare(date, DateTime.Now.Date);
            return flag;
        }

        ///<summary>
        ///0-false 1-Scanline 2-mentalRay
        ///<summary>
        public static int CurrentRendererType()
        {
            // Returns 0 both when the renderer is reported as 0 and when the query throws. The
            // user sees the same unsupported-scene message in both cases. The 3ds Max version is
            // only logged.
            int type = 0;
            try
            {
                string MaxVersion = maxScriptFunction.GetMaxVersion();
                LogEntry.WriteInfo("3dsMax版本号 :" + MaxVersion);
                type = ClientHandler.GetDefRenderer("");
                if (type == 0)
                {//0-false 
                    CustomMessageBox.ShowOk("您的场景文件不支持云渲染，请使用3dsMax自带挂机器渲染功能", "2");
                }
            }
            catch (Exception ex)
            {
                LogEntry.WriteInfo("获取当前渲染器类型失败：" + ex.ToString());
                type = 0;
                CustomMessageBox.ShowOk("您的场景文件不支持云渲染，请使用3dsMax自带挂机器渲染功能", "2");
            }

            return type;

        }

        /// <summary>
        /// 收集策略列表
        /// </summary>
        /// <param name="isVR"></param>
        /// <returns></returns>
        public static  List<string> GetAllPlanNames(bool isVR)
        {
            List<string> planNames = new List<string>();
             planNames = VipScheme.GetAllPlanNames();
            return planNames;
        }



        /// <summary>
        /// 获取客户端插件合并字符串
        /// </summary>
        /// <param name="MaxVersion">3dsMax版本</param>
        /// <param name="clientPlugin">客户端插件数组</param>
        /// <returns></returns>
        public static string ClientPluginSetting(string MaxVersion, List<PluginInfo> clientPlugin)
        {
            // Builds "<MaxVersion>|name:version;name:version;". For example, "2020" with a:1.0 and
            // b:2 gives "2020|a:1.0;b:2;". clientPlugin must not be null.
            string plugins = MaxVersion + "|";
            foreach (var plugin in clientPlugin)
            {
                plugins = plugins + plugin.name + ":" + plugin.version + ";";
            }

            // The string still equals its prefix only when no plugin was appended. An empty
            // string is returned instead of a bare "version|".
            if (plugins == MaxVersion + "|")
            {
                plugins = "";
            }

            LogEntry.WriteInfo("本地插件信息：" + plugins);
            return plugins;
        }

        /// <summary>
        /// 获取max文件插件合并字符串
        /// </summary>
        /// <param name="MaxVersion">3dsMax版本</param>
        /// <param name="filePlugin">max文件插件数组</param>
        /// <returns></returns>
        public static string MaxFilePluginSetting(string MaxVersion, List<PluginInfo> filePlugin)
        {
            // Same format as ClientPluginSetting, but a null or empty list is accepted and yields
            // an empty string.
            string plugins = MaxVersion + "|";
            if (filePlugin != null && filePlugin.Count > 0)
            {
                foreach (var plugin in filePlugin)
                {
                    plugins = plugins + plugin.name + ":" + plugin.version + ";";
                }
            }
            if (plugins == MaxVersion + "|")
            {
                plugins = "";
            }

            LogEntry.WriteInfo("场景插件信息：" + plugins);
            return plugins;
        }

        /// <summary>
        /// Expects the lines "name|v1,v2" that GetSoftwareList writes for the running 3ds Max, each
        /// ending "\r\n". Each entry must contain '|' and names must be unique, or Split indexing or
        /// Dictionary.Add throws.
        /// </summary>
        public static Dictionary<string,List<PluginInfo>> CloudPluginDict()
        {
            Dictionary<string, List<PluginInfo>> cloudDict = new Dictionary<string, List<PluginInfo>>(); 
            string strAllPlugin = ClientHandler.GetSoftwareList("");

            // An empty segment, such as the one after the last "\r\n", ends the loop, so anything
            // after it is not read.
            string[] arrAllPlugin = strAllPlugin.Split(new string[] { "\r\n" }, StringSplitOptions.None); 

            foreach (var plugin in arrAllPlugin)
            {
                //分割出插件名称及插件版本号
                if (string.IsNullOrEmpty(plugin)) break;
                string pluginKey = plugin.Split('|')[0];
                string pluginVersion = plugin.Split('|')[1];
                // The versions are then ordered part by part as numbers: each part is padded with
                // zeros, so "10" sorts after "9".
                string[] pluginVersionArry = pluginVersion.Split(',');

                //将插件版本号从小到大排列
                var arrList = pluginVersionArry.OrderBy(e => string.Join(".", e.Split('.').Select(part => part.PadLeft(10, '0'))));
                List<PluginInfo> plugininfoList = new List<PluginInfo>();
                foreach (var pluVersion in arrList)
                {
                    PluginInfo pluginInfo = new PluginInfo
                    {
                        version = pluVersion,
                        name = pluginKey,
                        originalVersion = "data"
                    };
                    plugininfoList.Add(pluginInfo);
                }
                cloudDict.Add(pluginKey, plugininfoList); 
            }
            return cloudDict;
        }



        /// <summary>
        /// 打开文件对话框，并返回文件地址 
        /// </summary>
        /// <param name="filter">过滤器：  用法 ：Filter = "可执行文件|*.exe|所所有 Command files (*.com)|*.com|Dynamic link libraries (*.dll)|*.dll|All executable files (*.exe, *.com, *.dll)|*.exe;*.com;*.dll"
        /// </param>
        /// <param name="title">窗口标题  -用法 Title ="打开一个文件"</param>
        public static string OpenFileReturnPath(string filter, string title)
        {
            // Returns the chosen path only when ShowDialog returns true. On cancel or close, an
            // empty string is returned.
            var _path = "";
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = filter;
            dialog.Title = title;
            dialog.Multiselect = false;
            if (dialog.ShowDialog() == true)
            {
                _path = dialog.FileName;
            }
            return _path;
        }

        /// <summary>
        /// 获取文件名 带后缀名
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetFileNameWithExtention(string filePath)
        {
            // For null or empty input, returns an empty string instead of calling
            // Path.GetFileName. For example, "C:\a\b.vrmap" gives "b.vrmap".
            string fileName = "";
            if (!string.IsNullOrEmpty(filePath))
            {
                fileName = System.IO.Path.GetFileName(filePath);
            }
            return fileName;
        }

        /// <summary>
        ///文件大小  以Byte为单位
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static long GetFileSize(string filePath)
        {
            // A missing file and an empty file both give 0.
            if (File.Exists(filePath))
            {
                long size = new FileInfo(filePath).Length;
                return size;
            }
            return 0;
        }

        /// <summary>
        /// 当选择高于设置的最大像素套餐   国内用户  如果用户定义像素不足最大限制，则获取最大像素限制宽高
        /// </summary>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="SchemeName">套餐名</param>
        /// <returns></returns>
        public static int[] SchemeLimitWithAndHeight(int width,int height,string SchemeName)
        {
            // Returns null when the plan has no limit (0) or the current size already fits.
            // Otherwise it returns a reduced {width, height} with the same aspect ratio.
            var reSet = new int[2];
            int limitSize = VipScheme.GetParamsWHLimition(SchemeName);
            if (limitSize == 0) return null;
            float aspect = width / (float)(height);
            var newWidth = width;
            var newHeight = height;
            // Height steps down by 50 and width is recomputed and truncated until the area fits.
            // For example, 2000x1000 with a limit of 1,800,000 tries 1900x950 (1,805,000), then
            // returns 1800x900 (1,620,000).
            if (newWidth *newHeight > limitSize)
            {
                do
                {
                    newHeight -= 50;
                    newWidth = (int)(newHeight * aspect);
                    if (newWidth*(newHeight)<= limitSize)
                    {
                        reSet[0] = newWidth;
                        reSet[1] = newHeight;
                    }
                }while (newWidth*newHeight> limitSize);
            }
            else{
                return null;
            }
            return reSet;
        }

        ///<summary>
        /// 获取当前时间
        ///<summary>
        public static long GetCurrentMillisSecond()
        {
            // Ticks are 100 ns units, so dividing by 10000 gives milliseconds since the epoch on
            // the next line. UTC, like the epoch, so the local time zone does not shift it.
            long currentTimeMillis = DateTime.UtcNow.Ticks;
            DateTime dateTimeStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            long intResult = (currentTimeMillis - dateTimeStart.Ticks) / 10000;
            return intResult;  
        } 
    }
}
