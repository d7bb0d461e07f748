/*
 * Pairs one sample number with the voucher number and transaction date it belongs to.
 */
using SydeZo.Model;
using System;

namespace SydeZo.ApiClient.Model
{
    public class VoucherSampleDTO : BaseDTO
    {
        public string VoucherNo { get; set; }
        public string SampleNr { get; set; }
        public DateTime TransactionDate { get; set; }
    }
}
