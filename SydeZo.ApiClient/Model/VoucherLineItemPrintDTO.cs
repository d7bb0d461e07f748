/*
 * One printed line item: HeaderVoucherNo names the parent voucher and VoucherNo the line's own,
 * with its date and net weight.
 */
using SydeZo.Model;
using System;

namespace SydeZo.ApiClient.Model
{
    public class VoucherLineItemPrintDTO : BaseDTO
    {
        public string HeaderVoucherNo { get; set; }
        public string VoucherNo { get; set; }
        public DateTime TransactionDate { get; set; }
        public int? VorgangsNumber { get; set; }
        public decimal NetWeight { get; set; }
    }
}
