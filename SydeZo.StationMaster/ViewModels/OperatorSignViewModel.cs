/*
 * View model for the operator signature screen, which posts the current VoucherTransporter to the
 * API. SaveCommand does the call synchronously. On success it sets SavedSuccessfully; on failure
 * it shows a message box. IsBusy disables both commands while a save is in progress.
 */
using System;
using SydeZo.ApiClient;
using SydeZo.ApiClient.Model;
using System.Windows.Input;

namespace SydeZo.StationMaster.ViewModels
{
    public class OperatorSignViewModel : BaseViewModel
    {
        private VoucherTransporterDTO? _voucherTransporter;
        /// <summary>
        /// Set to true here only after an OK response. A failed save leaves the earlier value
        /// unchanged, so the caller can check it after the save returns.
        /// </summary>
        public bool SavedSuccessfully { get; set; }
        public OperatorSignViewModel()
        {
        }

        /// <summary>
        /// Holds the voucher that gets posted. It is expected to be assigned before SaveCommand
        /// runs.
        /// </summary>
        public VoucherTransporterDTO? VoucherTransporter { get => _voucherTransporter; set => this.SetProperty(ref _voucherTransporter, value); }

        private RelayCommand? _pageLoadCommand;
        public ICommand PageLoadCommand
        {
            get
            {
                if (_pageLoadCommand == null)
                {
                    _pageLoadCommand = new RelayCommand(param => ExecuteLoadCommand(), param => !IsBusy);
                }
                return _pageLoadCommand;
            }
        }

        private void ExecuteLoadCommand()
        {

        }

        private RelayCommand? _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // The canExecute lambda returns false while IsBusy is set, which blocks a
                    // second save until the first one finishes.
                    _saveCommand = new RelayCommand(param => ExecuteSaveCommand(), param => !IsBusy);
                }
                return _saveCommand;
            }
        }

        private void ExecuteSaveCommand()
        {
            IsBusy = true;
            try
            {
                // Each save builds a new API client from the global user's URL, station key and
                // token.
                var sydeZoApiAccess = new SydeZoApiAccess(AppGlobal.SydeZoUser.ApiUrl);
                sydeZoApiAccess.StationKey = AppGlobal.SydeZoUser.StationKey;
                var accessToken = new ApiClient.Authorization.AccessToken() { Token = AppGlobal.SydeZoUser.Token };
                // GetAwaiter().GetResult() blocks the calling thread until the API answers.
                var apiActionResult = sydeZoApiAccess.PostOperatorSignature(accessToken, VoucherTransporter).GetAwaiter().GetResult();
                if (apiActionResult.IsOK)
                {
                    SavedSuccessfully = true;
                }
                else
                    System.Windows.Forms.MessageBox.Show(apiActionResult.ResultMessage);
            }
            catch (Exception ex)
            {
                // Exceptions such as network failures are shown to the user and not rethrown, and
                // SavedSuccessfully stays as it was.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally 
            {
                IsBusy = false;
            }

        }
    }
}
