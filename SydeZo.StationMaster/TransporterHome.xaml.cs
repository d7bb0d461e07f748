/*
 * Main window for the transporter home screen, backed by TransporterHomeViewModel. When it loads,
 * it runs the view model's start command, which sets up the notification hub connection. The
 * settings button hands control to the AdminPassword dialog.
 */
using SydeZo.ClientConnect.Common.Model;
using SydeZo.StationMaster.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace SydeZo.StationMaster
{
    /// <summary>
    /// Interaction logic for TransporterHome.xaml
    /// </summary>
    public partial class TransporterHome : Window
    {
        private TransporterHomeViewModel? viewModel;

        public SydeZoUser? SydeZoUser { get; set; }

        public TransporterHome(SydeZoUser? sydeZoUser)
        {
            InitializeComponent();
            SydeZoUser = sydeZoUser;
            // The view model gets the same user that was passed in, and WPF bindings in the XAML
            // resolve against it.
            DataContext = viewModel = new TransporterHomeViewModel(SydeZoUser);
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // This runs after the XAML is loaded, so the hub connection is only started once the
            // window exists.
            viewModel?.HomeStartCommand.Execute(viewModel);
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            AdminPassword? adminPassword = new AdminPassword()
            {
                SydeZoUser = AppGlobal.SydeZoUser
            };
            // The window is hidden while the modal dialog is open. It is closed only after
            // ShowDialog returns, whatever the dialog did.
            this.Hide();
            adminPassword.ShowDialog();
            this.Close();
        }
    }
}
