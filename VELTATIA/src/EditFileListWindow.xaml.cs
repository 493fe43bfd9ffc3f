/*
 * Lets the user build a list of file paths through a file dialog, then hands that list to
 * subscribers when they confirm. ListS is bound through DataContext, so the list box reflects each
 * add, replace and removal as the collection changes. Add appends a picked path, Save replaces the
 * selected entry or appends when nothing is selected, and Delete removes the selected entry.
 * Commit raises OKButtonClicked with the edited collection itself, not a copy, then closes, while
 * Cancel closes without raising it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using App.Strings;
using VELTATIA.Utils;
using Properties;
using LogEntry = fendeLin.LogEntry;

namespace VELTATIA
{
    /// <summary>
    /// 对文件属性列表增加、删除、编辑的窗体逻辑代码
    /// </summary>
    public partial class EditFileListWindow
    {
        /// <summary>
        /// 添加的文件列表
        /// </summary>
        public ObservableCollection<string> ListS { get; set; }

        /// <summary>
        /// 定义确认按钮事件
        /// <para>回传变量： ObservableCollection的添加列表</para>
        /// </summary>
        public event EventHandler<OKButtonClickEventArgs> OKButtonClicked;

        /// <summary>
        /// 对文件属性列表增加、删除、编辑的窗体构造函数
        /// </summary>
        public EditFileListWindow()
        {
            InitializeComponent();
            // The collection must exist before DataContext is set, because ListS raises no
            // property-change notice and a later assignment would not reach the binding.
            ListS = new ObservableCollection<string>();
            DataContext = this;
        }

        #region Tools

        /// <summary>
        /// 鼠标按住左键移动窗口
        /// </summary>
        private void MyWindows_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// 显示打开文件选择框 创建文件路径
        /// </summary>
        private void btnAdd_OnClick(object sender, RoutedEventArgs e)
        {
            string s = CommonUtils.OpenFileReturnPath(StringPool.GetString0(), StringPool.GetString1());
            // An empty result means the dialog gave no path, so nothing is added.
            if (string.IsNullOrEmpty(s)) return;
            ListS.Add(s);
            // Selects the first entry when nothing is selected, for example after the first add,
            // so that Save and Delete have an item to act on.
            if (FileListBox.SelectedIndex == -1)
            {
                FileListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 显示打开文件选择框 替换文件路径
        /// </summary>
        private void btnSave_OnClick(object sender, RoutedEventArgs e)
        {
            string s = CommonUtils.OpenFileReturnPath(StringPool.GetString0(), StringPool.GetString1());
            if (string.IsNullOrEmpty(s)) return;
            if (FileListBox.SelectedIndex == -1)
            {
                ListS.Add(s);
            }
            else
            {
                // With an item selected, Save overwrites that slot in place instead of adding a
                // new entry.
                ListS[FileListBox.SelectedIndex] = s;
            }

            if (FileListBox.SelectedIndex == -1)
            {
                FileListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 删除指定文件路径
        /// </summary>
        private void btnDel_OnClick(object sender, RoutedEventArgs e)
        {
            if (FileListBox.SelectedIndex == -1)
            {
                return;
            }

            ListS.RemoveAt(FileListBox.SelectedIndex);
        }

        /// <summary>
        /// 保存指定文件路径 关闭窗体
        /// </summary>
        private void btnCommit_OnClick(object sender, RoutedEventArgs e)
        {
            // The event is raised before Close, so handlers run while the window is still open;
            // with no subscribers the list is dropped.
            OKButtonClicked?.Invoke(this, new OKButtonClickEventArgs(ListS));
            Close();
        }

        /// <summary>
        /// 撤销操作 关闭窗体
        /// </summary>
        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }

    /// <summary>
    /// 要加入的文件
    /// </summary>
    public class OKButtonClickEventArgs : EventArgs
    {
        public ObservableCollection<string> AddedFiles { get; }


        /// <summary>
        /// 要加入的文件
        /// </summary>
        public OKButtonClickEventArgs(ObservableCollection<string> addedFiles)
        {
            AddedFiles = addedFiles;
        }
    }
}
