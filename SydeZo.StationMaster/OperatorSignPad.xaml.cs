/*
 * A window in which the operator signs a voucher. The voucher lives in the window's own view
 * model. Save renders the ink canvas to base64 on the voucher, then runs the view model's save
 * command, and closes the window only if that save succeeded.
 */
using SydeZo.ApiClient.Model;
using SydeZo.StationMaster.ViewModels;
using System.Windows;

namespace SydeZo.StationMaster
{
    /// <summary>
    /// Interaction logic for OperatorSignPad.xaml: the operator signs the voucher.
    /// </summary>
    public partial class OperatorSignPad : Window
    {
        private OperatorSignViewModel viewModel;

        /// <summary>
        /// Reads and writes the view model's voucher directly, so it must be set before Save is
        /// clicked.
        /// </summary>
        public VoucherTransporterDTO? VoucherTransporter { get => viewModel.VoucherTransporter; set => viewModel.VoucherTransporter = value; }

        public OperatorSignPad()
        {
            InitializeComponent();
            DataContext = viewModel = new OperatorSignViewModel();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            VoucherTransporter.OperatorSignature = TransporterData.SignatureToBase64(signature);
            if (viewModel.SaveCommand.CanExecute(null))
                viewModel.SaveCommand.Execute(null);
            if (viewModel.SavedSuccessfully)
                Close();
        }
    }
}
