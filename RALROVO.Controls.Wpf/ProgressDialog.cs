using System;
using RALROVO.ApplicationModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace RALROVO.Controls.Wpf
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : IconlessWindow, INotifyPropertyChanged
    {

        #region Constructors

        /// <summary>
        /// The dialog is its own DataContext, so the XAML bindings (MinValue, MaxValue,
        /// ProgressValue, ProgressValueInfo, the template) resolve against this instance.
        /// </summary>
        public ProgressDialog()
        {
            InitializeComponent();
            this.DataContext = this;
            this.Loaded += ProgressDialog_Loaded;
        }

        /// <summary>
        /// Resets the buttons each time the window loads: Cancel shown, Continue hidden. Both sit
        /// in the same Grid cell, so only one of them should be visible at a time.
        /// </summary>
        void ProgressDialog_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            //default values

            this.btCancel.Visibility = System.Windows.Visibility.Visible;
            this.btContinue.Visibility = System.Windows.Visibility.Hidden;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Finished should be called within a finished of workitem (indicates that the workitem is finished)
        /// </summary>
        public void Finished()
        {
            // Finished may be called from a non-UI thread, so the work is queued on the
            // dispatcher. DialogResult and button visibility must be changed on the UI thread. The
            // call returns without waiting.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(OnFinished));
        }

        private void OnFinished()
        {
            // If the user already pressed Cancel or Continue, DialogResult has a value and a late
            // Finished is ignored.
            if (!this.DialogResult.HasValue && !m_DialogResultNonAffine.HasValue)
            {
                if (CloseWhenFinished)
                {
                    // The result is also copied into the plain field, so DialogResultNotAffine can
                    // be read without going through the window.
                    SetResult(true);
                }
                else
                {
                    // Swaps the buttons, so the user closes the dialog with Continue.
                    btContinue.Visibility = System.Windows.Visibility.Visible;
                    btCancel.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Minimum Value
        /// </summary>
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Maximum Value
        /// </summary>
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Defines the interior part of the window in which the Progress Value Info is shown to the user
        /// </summary>
        public System.Windows.DataTemplate ProgressValueInfoTemplate
        {
            get { return (System.Windows.DataTemplate)GetValue(ProgressValueInfoTemplateProperty); }
            set { SetValue(ProgressValueInfoTemplateProperty, value); }
        }

        /// <summary>
        /// If this one is set, the dialog is closed when Finished() is called, otherwise a button 'continue' is shown, so that
        /// the user can press and close afterwards (only relevant if Finished() is called explicitly (not cancelled)).
        /// </summary>
        public bool CloseWhenFinished
        {
            get { return (bool)GetValue(CloseWhenFinishedProperty); }
            set { SetValue(CloseWhenFinishedProperty, value); }
        }

        /// <summary>
        /// Absolute Progress Value
        /// </summary>
        public double ProgressValue
        {
            get
            {
                return m_ProgressValue;
            }
            set
            {
                m_ProgressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// Any object that provides a ToString()-method
        /// </summary>
        public object ProgressValueInfo
        {
            get
            {
                return m_ProgressValueInfo;
            }
            set
            {
                m_ProgressValueInfo = value;
                RaisePropertyChanged("ProgressValueInfo");
            }
        }

        /// <summary>
        /// Result of dialog that was shown non-modal.
        /// null if the dialog has not finished yet, true if successful, false if dialog was cancelled.
        /// </summary>
        public Nullable<bool> DialogResultNotAffine
        {
            // Null until Cancel, Continue or an automatic close on Finished; then false for Cancel
            // and true otherwise.
            get
            {
                return m_DialogResultNonAffine;
            }
        }
        #endregion

        #region Private Methods

        private void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot null it.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// With the defaults, ProgressValue is absolute within 0..100. For example, ProgressValue
        /// 25 fills a quarter of the bar.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
              DependencyProperty.Register("MinValue", typeof(double), typeof(ProgressDialog),
              new UIPropertyMetadata(0.00));

        public static readonly DependencyProperty MaxValueProperty =
           DependencyProperty.Register("MaxValue", typeof(double), typeof(ProgressDialog),
           new UIPropertyMetadata(100.00));

        /// <summary>
        /// The default template is built once, when the type is initialised, and all dialogs share
        /// it as the metadata default.
        /// </summary>
        public static readonly DependencyProperty ProgressValueInfoTemplateProperty =
            DependencyProperty.Register("ProgressValueInfoTemplate", typeof(System.Windows.DataTemplate), typeof(ProgressDialog),
            new UIPropertyMetadata(CreateDefaultTemplate()));

        public static readonly DependencyProperty CloseWhenFinishedProperty =
          DependencyProperty.Register("CloseWhenFinished", typeof(bool), typeof(ProgressDialog),
          new UIPropertyMetadata(false));

        double m_ProgressValue;
        object m_ProgressValueInfo;
        Nullable<bool> m_DialogResultNonAffine;
        #endregion

        #region Private Methods

        private object m_Lock = new object();


        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            SetResult(true);
        }

        private void SetResult(bool result)
        {
            m_DialogResultNonAffine = result;
            try
            {
                this.DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                // Shown non-modally: DialogResult cannot be set, so the window is closed directly.
                this.Close();
            }
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Create Default Template
        /// </summary>
        private static System.Windows.DataTemplate CreateDefaultTemplate()
        {
            System.Windows.DataTemplate template = new System.Windows.DataTemplate();

            FrameworkElementFactory factoryLabel = new FrameworkElementFactory(typeof(Label));
            // A binding without a path binds to the whole DataContext. In the ContentControl that
            // is the ProgressValueInfo object, so the Label shows it through its ToString.
            Binding binding = new Binding();

            binding.Mode = BindingMode.OneWay;

            factoryLabel.SetBinding(ContentProperty, binding);

            template.VisualTree = factoryLabel;

            return template;
        }

        #endregion

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            // This dialog holds no reference to the job, so Cancel only records false and closes.
            // The caller must act on that result.
            SetResult(false);
        }
    }
}
