/*
 * A window in which the driver completes the transport data and signs. Callers set
 * VoucherTransporter and CleaningMethods before it loads. OnLoad copies them into the view model
 * and runs its load command. Save writes the signature image onto that same voucher, runs the save
 * command, and closes only after a successful save. SignatureToBase64 is also used by
 * OperatorSignPad.
 */
using SydeZo.ApiClient.Model;
using SydeZo.Model;
using SydeZo.StationMaster.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SydeZo.StationMaster
{
    /// <summary>
    /// Interaction logic for TransporterData.xaml: the driver enters the transport data and signs.
    /// </summary>
    public partial class TransporterData : Window
    {
        private TransporterDataViewModel viewModel;

        public VoucherTransporterDTO? VoucherTransporter { get; set; }

        public List<CleaningMethodDTO>? CleaningMethods { get; set; }

        public TransporterData()
        {
            InitializeComponent();
            DataContext = viewModel = new TransporterDataViewModel();
        }

        /// <summary>
        /// The properties are copied on Loaded rather than in the constructor, because callers set
        /// them after the constructor has run.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            viewModel.VoucherTransporter = VoucherTransporter;
            // A null list becomes an empty one, so the view model never receives null.
            viewModel.CleaningMethods = CleaningMethods ?? new List<CleaningMethodDTO>();
            if (viewModel.PageLoadCommand.CanExecute(null))
                viewModel.PageLoadCommand.Execute(null);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // This is the same object handed to the view model on load, so the signature set here
            // is what the save command sees.
            VoucherTransporter.CustomerSignature = SignatureToBase64(signature);
            if (viewModel.SaveCommand.CanExecute(null))
                viewModel.SaveCommand.Execute(null);
            if (viewModel.SavedSuccessfully)
                Close();
        }

        /// <summary>
        /// The signature drawn on the canvas as a PNG image in base64.
        /// </summary>
        public static string SignatureToBase64(InkCanvas inkCanvas)
        {
            // The size is truncated to whole pixels at 96 DPI, one pixel per device-independent
            // unit. A 400.6 × 150 canvas, for example, renders as a 400 × 150 image.
            var bitmap = new RenderTargetBitmap((int)inkCanvas.ActualWidth, (int)inkCanvas.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(inkCanvas);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
