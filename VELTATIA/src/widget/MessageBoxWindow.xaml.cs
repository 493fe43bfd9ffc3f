/*
 * Modal message box: Show builds an instance, chooses the visible buttons and an icon path from
 * the enum values, optionally shows notShowCheckBox, then blocks in ShowDialog and returns Result.
 * Each button handler stores its CustomMessageBoxResult and closes the window. The window is its
 * own DataContext, so its XAML binds to these plain properties, which Show fills before refreshing
 * the binding. The OK button's enabled state comes first from OkButtonEnabled and afterwards
 * directly from SetOkEnabled on check box events.
 */
using App.Strings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VELTATIA.widget
{
    /// <summary>
    /// MessageBoxWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        public string MessageBoxTitle { get; set; }
        public string MessageBoxText { get; set; }
        public string AgreeCheckBoxContent { get; set; }
        public string ImagePath { get; set; }
        public Visibility OkButtonVisibility { get; set; }
        public Visibility CancelButtonVisibility { get; set; }
        public Visibility YesButtonVisibility { get; set; }
        public Visibility NoButtonVisibility { get; set; }
        public Visibility AgreeCheckBoxVisibility { get; set; }
        public bool OkButtonEnabled { get; set; }
        public bool YesButtonEnabled { get; set; }
        public Visibility NotShowCheckBoxVisibility { get; set; }
        public bool AgreeCheckBoxChecked { get; set; } = false;
        public bool NotShowCheckBoxChecked { get; set; } = false;
        public CustomMessageBoxResult Result { get; set; }
        public CustomMessageBoxButton ButtonType { get; set; }
        public CustomMessageBoxIcon MessageTypeIcon { get; set; }

        /// <summary>
        /// Every button and both check boxes start collapsed and Result starts at None, so a window
        /// closed without any handler setting Result reports None.
        /// </summary>
        public MessageBoxWindow()
        {
            InitializeComponent();
            DataContext = this;
            // 设置默认按钮
            this.OkButtonVisibility = Visibility.Collapsed;
            this.CancelButtonVisibility = Visibility.Collapsed;
            this.YesButtonVisibility = Visibility.Collapsed;
            this.NoButtonVisibility = Visibility.Collapsed;
            this.AgreeCheckBoxVisibility = Visibility.Collapsed;
            this.NotShowCheckBoxVisibility = Visibility.Collapsed;
            this.Result = CustomMessageBoxResult.None;
        }

        /// <summary>
        /// Shows the box modally and returns its Result. The values are set first and DataContext
        /// is then assigned again, so the bindings read them. With the check box, the hidden
        /// agree box stands ticked, so that OK, which "do not show again" enables, gives OK.
        /// </summary>
        public static CustomMessageBoxResult Show(string messageBoxText, string caption, CustomMessageBoxButton buttonType, CustomMessageBoxIcon icon, bool withCheckBox)
        {
            MessageBoxWindow messageBoxWindow = new MessageBoxWindow();
            messageBoxWindow.MessageBoxText = messageBoxText;
            messageBoxWindow.MessageBoxTitle = caption;
            messageBoxWindow.ButtonType = buttonType;
            messageBoxWindow.MessageTypeIcon = icon;
            messageBoxWindow.SetButtonVisibility(buttonType, messageBoxWindow);
            messageBoxWindow.SetIconImage(icon, messageBoxWindow);
            if (withCheckBox)
            {
                messageBoxWindow.NotShowCheckBoxVisibility = Visibility.Visible;
                messageBoxWindow.AgreeCheckBoxChecked = true;
            }
            else
            {
                // Without the check box OK is enabled at once; with it OkButtonEnabled keeps its
                // default false, so OK stays disabled until SetOkEnabled enables it when
                // notShowCheckBox is ticked.
                messageBoxWindow.OkButtonEnabled = true;
            }
            // These properties are plain auto-properties that raise no change notification, so
            // clearing and resetting DataContext is what makes the bindings pick up values
            // assigned after the constructor.
            messageBoxWindow.DataContext = null;
            messageBoxWindow.DataContext = messageBoxWindow;
            messageBoxWindow.ShowDialog();
            return messageBoxWindow.Result;
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            this.Close();
        }

        // ok确认
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // With both boxes collapsed OK simply means OK. Otherwise both ticked gives OK and
            // only notShowCheckBox ticked gives Understood; in any other combination Result is
            // left as it was, None by default, and the window still closes.
            if (notShowCheckBox.Visibility == Visibility.Collapsed && agreeCheckBox.Visibility == Visibility.Collapsed)
            {
                this.Result = CustomMessageBoxResult.OK;
            }
            else if (notShowCheckBox.IsChecked is true && agreeCheckBox.IsChecked is true)
            {
                this.Result = CustomMessageBoxResult.OK;
            }
            else if (notShowCheckBox.IsChecked is true)
            {
                this.Result = CustomMessageBoxResult.Understood;
            }
            this.Close();
        }

        // yes
        private void yesButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = CustomMessageBoxResult.Yes;
            this.Close();
        }

        // no
        private void noButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = CustomMessageBoxResult.No;
            this.Close();
        }

        // cancel
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = CustomMessageBoxResult.Cancel;
            this.Close();
        }

        // 关闭window
        private void closeWindow(object sender, RoutedEventArgs e)
        {
            // Closing through this handler counts as Cancel even when the box shows only OK or
            // only Yes and No.
            this.Result = CustomMessageBoxResult.Cancel;
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which this MouseLeftButtonDown handler ensures;
            // it lets the window be moved by dragging this element.
            this.DragMove();
        }

        /// <summary>
        /// Each branch makes at least one button visible: YesNoCancel shows Yes, No and Cancel, and
        /// any value not listed falls back to OK alone.
        /// </summary>
        private void SetButtonVisibility(CustomMessageBoxButton ButtonType, MessageBoxWindow messageBoxWindow)
        {
            if (ButtonType == CustomMessageBoxButton.OK)
                messageBoxWindow.OkButtonVisibility = Visibility.Visible;
            else if (ButtonType == CustomMessageBoxButton.OKCancel)
            {
                messageBoxWindow.OkButtonVisibility = Visibility.Visible;
                messageBoxWindow.CancelButtonVisibility = Visibility.Visible;
            }
            else if (ButtonType == CustomMessageBoxButton.YesNo)
            {
                messageBoxWindow.YesButtonVisibility = Visibility.Visible;
                messageBoxWindow.NoButtonVisibility = Visibility.Visible;
            }
            else if (ButtonType == CustomMessageBoxButton.YesNoCancel)
            {
                messageBoxWindow.YesButtonVisibility = Visibility.Visible;
                messageBoxWindow.NoButtonVisibility = Visibility.Visible;
                messageBoxWindow.CancelButtonVisibility = Visibility.Visible;
            }
            else
            {
                messageBoxWindow.OkButtonVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// An icon value not matched here leaves ImagePath unset, null unless assigned elsewhere.
        /// </summary>
        private void SetIconImage(CustomMessageBoxIcon MessageTypeIcon, MessageBoxWindow messageBoxWindow)
        {
            if (MessageTypeIcon == CustomMessageBoxIcon.Question)
                messageBoxWindow.ImagePath = StringPool.GetString219();
            else if (MessageTypeIcon == CustomMessageBoxIcon.Error)
                messageBoxWindow.ImagePath = StringPool.GetString220();
            else if (MessageTypeIcon == CustomMessageBoxIcon.Warning)
                messageBoxWindow.ImagePath = StringPool.GetString221();
            else if (MessageTypeIcon == CustomMessageBoxIcon.Info)
                messageBoxWindow.ImagePath = StringPool.GetString222();
        }

        /// <summary>
        /// Checking and unchecking both recompute through SetOkEnabled, so the enabled state
        /// follows the current tick rather than toggling.
        /// </summary>
        private void agreeNocheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SetOkEnabled();
        }

        private void agreeNocheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            SetOkEnabled();
        }

        private void SetOkEnabled()
        {
            // Sets okButton.IsEnabled on the control directly, bypassing OkButtonEnabled; only
            // notShowCheckBox counts here, the agree box does not.
            if (notShowCheckBox.IsChecked is true)
            {
                okButton.IsEnabled = true;
            }
            else
            {
                okButton.IsEnabled = false;
            }
        }
    }
}
