/*
 * Lets the user pick one plugin version for each renderer from a cloud-provided dictionary, and
 * passes the picked set to subscribers. The constructor loads the dictionary, fills the combo box
 * with the sorted renderer keys and the left list with the first renderer's plugins, then binds.
 * Changing the combo selection refills the left list from _dict. Moving an entry to the right list
 * keeps at most one entry per renderer, and removing an entry reselects its renderer so its
 * plugins are listed again. Confirm raises ButtonClicked only when some chosen entry contains one
 * of three pooled strings; otherwise it shows a message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Strings;
using VELTATIA.Utils;
using VELTATIA.widget;
using Properties;
using LogEntry = fendeLin.LogEntry;

namespace VELTATIA
{
    /// <summary>
    /// MaxFile指定渲染器窗口逻辑代码
    /// </summary>
    public partial class MaxFileRendererSettingWindow
    {
        /// <summary>
        /// 渲染器列表
        /// </summary>
        public ObservableCollection<string> Renderers { get; set; }
        /// <summary>
        /// 左侧插件列表
        /// </summary>
        public ObservableCollection<string> ListL { get; set; }
        /// <summary>
        /// 右侧选中插件列表
        /// </summary>
        public ObservableCollection<string> ListR { get; set; }
        /// <summary>
        /// 云端插件字典（渲染器,插件列表）
        /// </summary>
        private Dictionary<string, List<fendeLin.PluginInfo>> _dict;

        /// <summary>
        /// 确认方案按钮点击事件
        /// </summary>
        public event EventHandler<ButtonClickEventArgs> ButtonClicked;
        /// <summary>
        /// MaxFile指定渲染器窗口构造函数
        /// </summary>
        public MaxFileRendererSettingWindow()
        {
            InitializeComponent();
            _dict = CommonUtils.CloudPluginDict(); 
            // With no plugins the constructor returns before creating the lists or setting
            // DataContext, so Renderers, ListL and ListR stay null, which is why the handlers
            // check ListR and ListL for null.
            if (_dict == null || _dict.Count <= 0)
            {
                LogEntry.WriteInfo(StringPool.GetString3());
                return;
            }

            Dictionary<string, List<fendeLin.PluginInfo>>.KeyCollection keys = _dict.Keys;//插件名集合
            LogEntry.WriteInfo(string.Format(StringPool.GetString4(),
                                                      keys.Count));
            // Keys are sorted so that index 0 is the first renderer in sort order, the one whose
            // plugins fill ListL below and which the combo box selects at the end.
            Renderers = new ObservableCollection<string>(keys.OrderBy(i => i)); //下拉框列表
            List<fendeLin.PluginInfo> pl = _dict[Renderers[0]];
            ListL = new ObservableCollection<string>();//左侧试图
            foreach (fendeLin.PluginInfo t in pl)
            {
                // Each entry is the plugin name, the pooled separator and the version; the move
                // and remove handlers read the text before the first space as the renderer key.
                ListL.Add(t.name + StringPool.GetString5() + t.version);
            }

            ListR = new ObservableCollection<string>(); //右侧试图
            // The lists raise no change notification, so they are bound only once they exist.
            DataContext = this;
            RendererComboBox.SelectedIndex = 0;
        }
        /// <summary>
        /// 取消退出 关闭窗体
        /// </summary>
        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 指定文件 选择对应渲染器方案
        /// </summary>
        private void btnOpenPlugin_OnClick(object sender, RoutedEventArgs e)
        {
            // An empty selection could never pass the check below, so it is rejected up front with
            // the same message.
            if (ListR == null || ListR.Count == 0)
            {
                CustomMessageBox.ShowOk(StringPool.GetString6(), StringPool.GetString7());
                return;
            }

            bool b = false;

            foreach (string id in ListR)
            {
                // One matching entry is enough; the loop stops at the first entry that contains
                // any of the three pooled strings.
                if (id.Contains(StringPool.GetString8()) || id.Contains(StringPool.GetString9()) || id.Contains(StringPool.GetString10()))
                {
                    b = true;
                    break;
                }
            }

            if (b)
                //调取指定方案的窗口事件
                ButtonClicked?.Invoke(this, new ButtonClickEventArgs(ListR));
            else
            {
                CustomMessageBox.ShowOk(StringPool.GetString6(), StringPool.GetString7());
                return;
            }

            Close();
        }

        /// <summary>
        /// 关闭指定渲染器窗口
        /// </summary>
        private void btnCommit_OnClick(object sender, RoutedEventArgs e)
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
        /// 获取指定渲染器下的插件名称
        /// </summary>
        private void CbcylaFenerSetting_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A deselection, such as the -1 set by the move and remove handlers, arrives with no
            // added items and is ignored.
            if (e.AddedItems is null || e.AddedItems.Count <= 0)
            {
                return;
            }

            object obj = e.AddedItems[0];//下拉框选中的对象
            LogEntry.WriteInfo(StringPool.GetString11() + obj.ToString());
            if (obj is null || string.IsNullOrEmpty(obj.ToString()))
            {
                return;
            }

            // Items come from Renderers, which is built from _dict's keys, so the lookup finds a
            // list.
            List<fendeLin.PluginInfo> pluginInfos = _dict[obj.ToString()];//插件字典中键值的插件信息列表
            LogEntry.WriteInfo(string.Format(StringPool.GetString12(), obj.ToString(), pluginInfos.Count));
            ListL.Clear();
            foreach (fendeLin.PluginInfo pluginInfo in pluginInfos)
            {
                ListL.Add(pluginInfo.name + StringPool.GetString5() + pluginInfo.version);
            }
        }

        /// <summary>
        /// 移除ListR中已选的对象 重载RendererComboBox
        /// </summary>
        private void btnRemoveR_OnClick(object sender, RoutedEventArgs e)
        {
            if (ListR == null || ListR.Count == 0)
            {
                return;
            }

            object o = ChosenListBox.SelectedValue;
            if (o is null)
            {
                return;
            }

            string s = Convert.ToString(o);

            string q = s.Substring(0, s.IndexOf(' '));
            // Resetting to -1 first forces a change event even when this renderer is already
            // selected, so ListL is rebuilt from _dict and the removed plugin shows on the left
            // again.
            RendererComboBox.SelectedIndex = -1;
            RendererComboBox.SelectedIndex = Renderers.IndexOf(q);
            ListR.Remove(s);
        }

        /// <summary>
        /// 移动已选的插件至右侧方案
        /// </summary>
        private void btnMove_OnClick(object sender, RoutedEventArgs e)
        {
            object o = AvailableListBox.SelectedValue;
            if (o is null)
            {
                return;
            }

            if (ListL == null || ListL.Count == 0)
            {
                return;
            }

            string s = Convert.ToString(o);
            string q = s.Substring(0, s.IndexOf(' '));
            RendererComboBox.SelectedIndex = -1;
            RendererComboBox.SelectedIndex = Renderers.IndexOf(q);
            // The removal comes after the rebuild above; in the other order the refill would put
            // the moved entry back.
            ListL.Remove(s);
            // Keeps one chosen plugin per renderer by replacing an earlier entry whose renderer,
            // the text before its first space, is the key. The break is needed because removing
            // while the foreach continues throws InvalidOperationException.
            foreach (string id in ListR)
            {
                if (id.Substring(0, id.IndexOf(' ')) == q)
                {
                    ListR.Remove(id);
                    break;
                }
            }

            //向右集合添加插件
            ListR.Add(s);
        }

    }
    /// <summary>
    /// 按钮点击事件
    /// </summary>
    public class ButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the window's own ListR collection, not a copy.
        /// </summary>
        public ObservableCollection<string> SelectedPlugin { get; }
        /// <summary>
        /// 按钮点击事件
        /// </summary>
        public ButtonClickEventArgs(ObservableCollection<string> selectedPlugin)
        {
            SelectedPlugin = selectedPlugin;
        }
    }
}
