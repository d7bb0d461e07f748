namespace SydeZo.StationMaster.Model
{
    /// <summary>
    /// Each value is a ready-to-display string; dates and numbers are not parsed here.
    /// </summary>
    public class VoucherSample
    {
        /// <summary>
        /// First sample number
        /// </summary>
        public string FirstSampleNumber { get; set; }
        /// <summary>
        /// Product designation
        /// </summary>
        public string Product { get; set; }
        /// <summary>
        /// Stock owner/consignee
        /// </summary>
        public string StockRecipientName { get; set; }
        /// <summary>
        /// Transaction date
        /// </summary>
        public string TransactionDate { get; set; }
        /// <summary>
        /// Original supplier number
        /// </summary>
        public string SupplierNo { get; set; }
        /// <summary>
        /// Supplier name
        /// </summary>
        public string SupplierName { get; set; }
    }
}
