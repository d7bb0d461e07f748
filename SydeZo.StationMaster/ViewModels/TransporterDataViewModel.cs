/*
 * View model for the transporter data screen. It loads the cleaning-method lookup, puts a
 * "--Wählen--" placeholder with Id 0 at the front, and preselects the voucher's current method.
 * Saving copies the selected method's Id into VoucherTransporter, then posts it to the API
 * synchronously. IsBusy blocks the commands while a load or save runs. SavedSuccessfully reports
 * the outcome to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using SydeZo.ApiClient;
using SydeZo.ApiClient.Authorization;
using SydeZo.ApiClient.Model;
using SydeZo.Model;
using Serilog;
using SydeZo.ClientConnect.Common.Model;

namespace SydeZo.StationMaster.ViewModels
{
    public class TransporterDataViewModel : BaseViewModel
    {
        private VoucherTransporterDTO? _voucherTransporter;
        public TransporterDataViewModel()
        {
            // Starting with an empty list makes the first ExecuteLoadCommand fetch the methods
            // from the API, unless the list has been replaced with a filled one by then.
            CleaningMethods = new List<CleaningMethodDTO>();
            DateLoadedEnd = DateTime.Now;
            // The default date range is the last 90 days. For example, if DateLoadedEnd is the
            // 100th day of a year, DateLoadedStart is day 10.
            DateLoadedStart = DateLoadedEnd.AddDays(-90);
        }

        public DateTime DateLoadedStart { get; set; }
        public DateTime DateLoadedEnd { get; set; }
        public VoucherTransporterDTO? VoucherTransporter { get => _voucherTransporter; set => this.SetProperty(ref _voucherTransporter, value); }

        private List<CleaningMethodDTO>? _cleaningMethods;
        /// <summary>
        /// If a caller assigns a list with entries before the load command runs, that list is used
        /// as-is, without an API fetch. The placeholder is still added to it.
        /// </summary>
        public List<CleaningMethodDTO>? CleaningMethods { get => _cleaningMethods; set => this.SetProperty(ref _cleaningMethods, value); }

        private CleaningMethodDTO? cleaningMethodSelected;
        public CleaningMethodDTO? CleaningMethodSelected { get => cleaningMethodSelected; set => this.SetProperty(ref cleaningMethodSelected, value); }

        /// <summary>
        /// Set only on an OK save response, so a failed save leaves it as it was.
        /// </summary>
        public bool SavedSuccessfully { get; set; }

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

        private RelayCommand? _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(param => ExecuteSaveCommand(), param => !IsBusy);
                }
                return _saveCommand;
            }
        }

        private RelayCommand? _cleaningMethodSelectedCmd;
        public ICommand CleaningMethodSelectedCmd
        {
            get
            {
                if (_cleaningMethodSelectedCmd == null)
                {
                    _cleaningMethodSelectedCmd = new RelayCommand(param => ExecuteCleaningMethodSelectedCommand(), param => !IsBusy);
                }
                return _cleaningMethodSelectedCmd;
            }
        }

        private void ExecuteCleaningMethodSelectedCommand()
        {

        }

        private void ExecuteLoadCommand()
        {
            IsBusy = true;
            try
            {
                // This client gets no StationKey, unlike the save path, so the lookup request is
                // made without one.
                SydeZoApiAccess sydeZoApiAccess = new SydeZoApiAccess(AppGlobal.SydeZoUser.ApiUrl);
                var accessToken = new AccessToken() { Token = AppGlobal.SydeZoUser.Token };

                //
                // Note that on first entry or when the view is reloaded if the cleaning method lookup
                // has not been populated it is done 
                //
                if (CleaningMethods == null || CleaningMethods.Count == 0)
                {
                    // Blocks until the lookup arrives. If the call throws, the catch below logs
                    // the error and shows it.
                    CleaningMethods = sydeZoApiAccess.GetCleaningMethods(accessToken).GetAwaiter().GetResult();
                }
                // A placeholder with Id 0 goes at the front once; a reload finds it there.
                if (!CleaningMethods.Any(c => c.Id == 0))
                    CleaningMethods.Insert(0, new CleaningMethodDTO() { MethodName = "--Wählen--", Id = 0 });
                if (CleaningMethods.Count > 0)
                {
                    // The placeholder guarantees at least one entry, so this always selects
                    // something. For example, with methods {0 placeholder, 1, 2} and
                    // CleaningMethodId 2, entry 2 is selected. With CleaningMethodId 7, nothing
                    // matches and the placeholder is selected. VoucherTransporter must already be
                    // set, because it is dereferenced here.
                    CleaningMethodSelected = CleaningMethods.FirstOrDefault(c => c.Id == VoucherTransporter.CleaningMethodId) ?? CleaningMethods.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // A load failure is logged at fatal level and shown to the user. It does not stop
                // the app.
                Log.Fatal("Loading Cleaning Methods Failed ! " + ex.Message);
                MessageBox.Show(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ExecuteSaveCommand()
        {
            IsBusy = true;
            try
            {
                // The selection is copied back before posting. If the placeholder is still
                // selected, the posted CleaningMethodId is 0.
                VoucherTransporter.CleaningMethodId = CleaningMethodSelected.Id;
                var sydeZoApiAccess = new SydeZoApiAccess(AppGlobal.SydeZoUser.ApiUrl);
                // The save request includes the station key. The lookup request does not.
                sydeZoApiAccess.StationKey = AppGlobal.SydeZoUser.StationKey;
                var accessToken = new AccessToken() { Token = AppGlobal.SydeZoUser.Token };
                // Blocks the calling thread until the API answers. A non-OK result shows its
                // ResultMessage, and SavedSuccessfully is left unchanged.
                var apiActionResult = sydeZoApiAccess.PostTransporterData(accessToken, VoucherTransporter).GetAwaiter().GetResult();
                if (apiActionResult.IsOK)
                {
                    SavedSuccessfully = true;
                }
                else
                    MessageBox.Show(apiActionResult.ResultMessage);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }

        }
    }
}
