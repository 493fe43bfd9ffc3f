/*
 * Decides at startup whether to show a paged guide or go straight to the main window. The
 * constructor checks the client call result and the renderer type, and if either check fails it
 * logs and closes; an empty client result also calls RunCylaFenAsAdmin. When a settings file
 * exists under the application data folder, the guide is skipped and Exe opens MainWindow.
 * Otherwise the page images are shown, and pressing Next past page 4 also calls Exe. Exe rechecks
 * both conditions before it opens MainWindow modally, with this window as its argument.
 */
using System.IO;
using System.Windows;
using App.Strings;
using VELTATIA.Utils;
using Properties;
using ClientHandler = fendeLin.ClientHandler;
using LogEntry = fendeLin.LogEntry;

namespace VELTATIA
{
    /// <summary>
    /// GuideWindow.xaml 操作说明窗体
    /// </summary>
    public partial class GuideWindow
    {
        public int page = 1;
        public string ClientIsOnline = StringPool.GetString14();
        /// <summary>
        /// Starts non-zero. The value 0 from CurrentRendererType is the one that makes the
        /// constructor close.
        /// </summary>
        public int CurrentRenderer = 2;

        public GuideWindow()
        {
            ClientIsOnline = ClientHandler.CallClient();
           
            if (string.IsNullOrEmpty(ClientIsOnline))
            {
                LogEntry.WriteInfo(StringPool.GetString21());
                ClientHandler.RunCylaFenAsAdmin();
                Close();
            }
            else
            {
                CurrentRenderer = CommonUtils.CurrentRendererType();
                if (CurrentRenderer == 0)
                {
                    LogEntry.WriteInfo(StringPool.GetString22());
                    Close();
                }
                else
                {
                    string settingpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + StringPool.GetString23(); //设置文件路径
                    if (File.Exists(settingpath))
                    {
                        LogEntry.WriteInfo(StringPool.GetString24());
                        Exe();
                    }
                    else
                    {
                        // Only the first-run branch builds the visual tree; the other branches
                        // never call InitializeComponent.
                        InitializeComponent();
                        PreviousButton.Visibility = Visibility.Collapsed;
                        GuideImage.Source = CommonUtils.UrlToImage(string.Format(StringPool.GetString25(), page));
                    }

                }
            }
        }
        /// <summary>
        /// 显示前几张 根据当前页数减一页
        /// </summary>
        private void btnPrevious_OnClick(object sender, RoutedEventArgs e)
        {
            page -= 1;
            // Page 1 is the first image, so Previous is hidden there.
            if (page <= 1)
            {
                PreviousButton.Visibility = Visibility.Collapsed;
            }
            GuideImage.Source = CommonUtils.UrlToImage(string.Format(StringPool.GetString25(), page));
        }

        /// <summary>
        /// 显示下几张 根据当前页数加一页
        /// </summary>
        private void btnNext_OnClick(object sender, RoutedEventArgs e)
        {
            page++;
            // After the fourth page, for example when page becomes 5, the guide ends and the main
            // window opens instead of another image loading.
            if (page > 4)
            {
                Exe();
            }
            else
            {
                PreviousButton.Visibility = Visibility.Visible;
                GuideImage.Source = CommonUtils.UrlToImage(string.Format(StringPool.GetString25(), page));
            }
        }
        private void Exe()
        {
            if (!string.IsNullOrEmpty(ClientIsOnline) && CurrentRenderer != 0)
            {
                MainWindow window = new MainWindow(this);
                window.ShowDialog();
                window.Activate();
            }
        }
    }
}
