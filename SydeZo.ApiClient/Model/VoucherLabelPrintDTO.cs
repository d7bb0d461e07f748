/*
 * Holds the few voucher fields a label uses: number, date, one sample number, customer number and
 * name, and handler and product as plain names.
 */
using SydeZo.Model;
using System;

namespace SydeZo.ApiClient.Model
{
    public class VoucherLabelPrintDTO : BaseDTO
    {
        public string VoucherNo { get; set; }

        public DateTime TransactionDate { get; set; }

        public string SampleNo { get; set; }

        public string CustomerNo { get; set; }

        public string CustomerName { get; set; }

        public string Handler { get; set; }

        public string Product { get; set; }
    }
}
