/*
 * Transport details for one voucher header: carrier name, vehicle and trailer numbers, driver,
 * loading date and address, the last three products carried, cleaning method, and customer and
 * operator signatures as strings.
 */
using SydeZo.Model;
using System;

namespace SydeZo.ApiClient.Model
{
    public class VoucherTransporterDTO : BaseDTO
    {
        public int VoucherHeaderId { get; set; }

        /// <summary>
        /// Not nullable here, so an absent stock recipient shows as 0, unlike the nullable
        /// StockRecipientId on the header DTOs.
        /// </summary>
        public int StockRecipientId { get; set; }

        public string Name { get; set; }

        public string VehicleNumber { get; set; }

        public string TrailerNumber { get; set; }

        public string NameOfDriver { get; set; }

        /// <summary>
        /// Nullable, so a load date that is not known stays null.
        /// </summary>
        public DateTime? DateLoaded { get; set; }

        public string AddressLoaded { get; set; }

        public string Previous1stProduct { get; set; }

        public string Previous2ndProduct { get; set; }

        public string Previous3rdProduct { get; set; }

        public int? CleaningMethodId { get; set; }

        public string CustomerSignature { get; set; }

        public string OperatorSignature { get; set; }
    }
}
