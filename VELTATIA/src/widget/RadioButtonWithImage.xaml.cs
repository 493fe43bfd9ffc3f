/*
 * User control wrapping a RadioButton with a label and an image path. It is its own DataContext,
 * so its XAML binds to Label, IsSelected and ImagePath, whose setters raise PropertyChanged.
 * Handlers on the inner RadioButton re-raise Checked, Unchecked and Click as plain CLR events with
 * this control as sender.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using App.Strings;

namespace VELTATIA.widget
{
    public partial class RadioButtonWithImage : UserControl, INotifyPropertyChanged
    {
        private string _label;
        public string Label { get => _label; set { _label = value; OnPropertyChanged(nameof(Label)); } }
        private bool _isSelected;
        public bool IsSelected 
        { 
            get => _isSelected;
            set
            {
                // Notifies only on a real change, unlike Label and ImagePath, which notify on
                // every set, even with the same value.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(StringPool.GetString224());
                }
            }
        }
        private string _imagePath;
        public string ImagePath { get => _imagePath; set { _imagePath = value; OnPropertyChanged(nameof(ImagePath)); } }
        public int id { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        public event RoutedEventHandler Click;

        public RadioButtonWithImage()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The new RoutedEventArgs carries no RoutedEvent or original source, so subscribers
            // learn only which control fired, through the sender.
            Checked?.Invoke(this, new RoutedEventArgs());
        }

        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            Unchecked?.Invoke(this, new RoutedEventArgs());
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
