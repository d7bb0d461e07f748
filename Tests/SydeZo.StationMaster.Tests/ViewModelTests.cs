using System;
using System.Linq;
using System.Text;
using SydeZo.ApiClient;
using SydeZo.ApiClient.Model;
using SydeZo.ClientConnect.Common.Model;
using SydeZo.StationMaster;
using SydeZo.StationMaster.ViewModels;
using SydeZo.Tests;
using Xunit;

namespace SydeZo.StationMaster.Tests
{
    /// <summary>
    /// xUnit gives every class in the "Server" collection one shared StandInServer, created before
    /// the first test and disposed after the last. Tests in the collection do not run in parallel.
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<StandInServer>
    {
    }

    /// <summary>
    /// The station master's view models load and save through SydeZoApiAccess against the server
    /// stand-in, as the TransporterData and OperatorSignPad windows drive them.
    /// </summary>
    [Collection("Server")]
    public class ViewModelTests
    {
        private readonly StandInServer _server;

        public ViewModelTests(StandInServer server)
        {
            _server = server;
            // xUnit creates a new instance for each test, so each test logs in again. The key
            // NORTH-1 is the station that the expected log lines name.
            AppGlobal.SydeZoUser = new SydeZoUser { ApiUrl = server.ApiUrl, StationKey = "NORTH-1", Token = server.Login().Token };
        }

        [Fact]
        public void TransporterData_LoadsTheCleaningMethods_SelectsTheVouchers_AndSavesForThePrintout()
        {
            var viewModel = new TransporterDataViewModel { VoucherTransporter = new VoucherTransporterDTO { VoucherHeaderId = 42, Name = "Agrar Transporte", CleaningMethodId = 2 } };

            Assert.True(viewModel.PageLoadCommand.CanExecute(null));
            viewModel.PageLoadCommand.Execute(null);

            // The first entry is a placeholder, followed by the server's three methods. The
            // voucher's CleaningMethodId 2 selects the matching method on load.
            Assert.Equal(new[] { "--Wählen--", "Besenrein", "Gewaschen", "Desinfiziert" }, viewModel.CleaningMethods.Select(c => c.MethodName));
            Assert.Equal(2, viewModel.CleaningMethodSelected.Id);

            // Index 3 is the fourth entry, "Desinfiziert", which the server log then names as
            // cleaning method 3.
            viewModel.CleaningMethodSelected = viewModel.CleaningMethods[3];
            Assert.True(viewModel.SaveCommand.CanExecute(null));
            viewModel.SaveCommand.Execute(null);

            Assert.True(viewModel.SavedSuccessfully);
            // The log arrives through the redirected output stream after the reply, so it is
            // polled rather than read once.
            Assert.True(StandInServer.WaitFor(() => _server.Output.Contains("Transporter data of voucher 42 from station NORTH-1: Agrar Transporte"), 10), _server.Output);
            Assert.Contains("cleaning method 3", _server.Output);
            var printout = new SydeZoApiAccess(_server.ApiUrl).GetVoucherPrintout(_server.Login(), 42).GetAwaiter().GetResult();
            // The printout content is base64. Decoded, it must start with the PDF header and
            // contain the saved transporter name.
            var pdf = Encoding.ASCII.GetString(Convert.FromBase64String(printout.Content));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("Transporter Agrar Transporte", pdf);
        }

        [Fact]
        public void OperatorSign_SavesTheSignature()
        {
            // The signature string is eight characters long, which is the length the server
            // reports in its log line.
            var viewModel = new OperatorSignViewModel { VoucherTransporter = new VoucherTransporterDTO { VoucherHeaderId = 43, OperatorSignature = "iVBORw0K" } };

            Assert.True(viewModel.SaveCommand.CanExecute(null));
            viewModel.SaveCommand.Execute(null);

            Assert.True(viewModel.SavedSuccessfully);
            Assert.True(StandInServer.WaitFor(() => _server.Output.Contains("Operator signature of voucher 43 from station NORTH-1: 8 characters"), 10), _server.Output);
        }
    }
}
