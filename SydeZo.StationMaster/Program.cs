using SydeZo.ClientConnect.Common;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SydeZo.StationMaster
{
    static class Program
    {
        /// <summary>
        /// Opens the screen that the stored station user calls for: none stored, the settings;
        /// a token the server no longer accepts, the login; then the home of its client type.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            AppGlobal.SydeZoUser = SydeZoClient.GetCurrentSydeZoUser();
            if (AppGlobal.SydeZoUser == null)
                Application.Run(new Startup { ShowSettings = true });
            else if (!SydeZoClient.IsValidToken(AppGlobal.SydeZoUser))
                Application.Run(new Startup { SydeZoUser = AppGlobal.SydeZoUser });
            else if (AppGlobal.SydeZoUser.ClientType == "FieldClient")
                Application.Run(new FieldClientHome());
            else
                RunTransporterHome();
        }

        /// <summary>
        /// Kept apart from Main: a method that names a WPF type cannot run where WPF is missing,
        /// and the Windows Forms screens must still start there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RunTransporterHome()
        {
            new System.Windows.Application().Run(new TransporterHome(AppGlobal.SydeZoUser));
        }
    }
}
