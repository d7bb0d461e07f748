/*
 * Carries one weighing record: the voucher and transaction numbers, the weight, front and back
 * vehicle numbers with optional images, a received flag, the raw scale text, a station key, and
 * who created or modified it and when. The voucher, recipient and transaction ids, the weight and
 * the modification fields are nullable, so they can be left unset.
 */
namespace SydeZo.FieldConnect.Model
{
    public class ScaleDataNotificationDTO
    {

        public int? VoucherHeaderId { get; set; }
        public int TypeId { get; set; }
        public DateTime TransactionDate { get; set; }
        public int? StockRecipientId { get; set; }
        public int? VorgangsNumber { get; set; }
        public decimal? Weight { get; set; }
        public int HandlerId { get; set; }  //Weighing operator
        public int ProductId { get; set; }  //0-Default  
        public string FrontVehicleNumber { get; set; }
        public string BackVehicleNumber { get; set; }
        public string? VehicleFrontImage { get; set; }
        public string? VehicleBackImage { get; set; }
        public bool DataReceived { get; set; }
        public int ClientId { get; set; } //clientId
        public string DataReceivedFromScale { get; set; }

        public int Id { get; set; }
        public string CreatedByName { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedByName { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string StationKey { get; set; }

        /// <summary>
        /// Gives a two-line log summary of only the transaction number, weight, date, client and
        /// raw scale text. A null Weight or VorgangsNumber prints as empty text.
        /// </summary>
        public override string ToString()
        {
            return $" VorgangsNumber : {VorgangsNumber} Weight : {Weight} TransactionDate : {TransactionDate} ClientId : {ClientId}" +
                $"{Environment.NewLine}" +
                $" DataReceivedFromScale : {DataReceivedFromScale}";
        }
    }
}
