/*
 * Flattens a voucher header into display-ready values for printing. Where the header DTO holds
 * objects, this holds strings: voucher type, product and handler appear as names. Customer,
 * contract, recipient and stock recipient each carry a number or name plus address parts, and
 * transport, cleaning, sample and quality data sit beside them. Several values appear twice, as a
 * typed value and as prepared text or bytes, and nothing here derives one from the other, so
 * whoever fills the object must set both. The lists and PrintSetting start null.
 */
using SydeZo.Model;
using System;
using System.Collections.Generic;

namespace SydeZo.ApiClient.Model
{
    public class VoucherHeaderPrintDTO : BaseDTO
    {
        public string VoucherNo { get; set; }

        public DateTime TransactionDate { get; set; }
        public int? VorgangsNumber { get; set; }
        public int? VorgangsNumber2 { get; set; }

        public decimal LoadWeight { get; set; }

        public decimal? OffloadWeight { get; set; }

        public decimal NetWeight { get; set; }

        public int HandlerId { get; set; }

        public string FrontVehicleNumber { get; set; }

        public string BackVehicleNumber { get; set; }

        /// <summary>
        /// Type, Product and Handler are plain strings here, not the nested objects used on
        /// VoucherHeaderDTO.
        /// </summary>
        public string Type { get; set; }

        public string Product { get; set; }

        public string Handler { get; set; }

        public int? CustomerId { get; set; }

        public string CustomerNo { get; set; }

        public string CustomerName { get; set; }

        public string CustomerStreetAndNumber { get; set; }

        public string CustomerPostalCode { get; set; }

        public string CustomerCity { get; set; }

        public string CustomerCountry { get; set; }

        public string ContractNo { get; set; }

        public string ContractName { get; set; }

        public string ContractStreetAndNumber { get; set; }

        public string ContractPostalCode { get; set; }

        public string ContractCity { get; set; }

        public string ContractCountry { get; set; }

        public int? RecipientId { get; set; }

        public string RecipientNo { get; set; }

        public string RecipientName { get; set; }

        public string RecipientStreetAndNumber { get; set; }

        public string RecipientPostalCode { get; set; }

        public string RecipientCity { get; set; }

        public string RecipientCountry { get; set; }

        public int? StockRecipientId { get; set; }

        public string StockRecipientName { get; set; }

        /// <summary>
        /// HandlerName sits beside the Handler string; neither is filled from the other.
        /// </summary>
        public string HandlerName { get; set; }

        public string StockRecipientStreetAndNumber { get; set; }

        public string StockRecipientPostalCode { get; set; }

        public string StockRecipientCity { get; set; }

        public string StockRecipientCountry { get; set; }

        /// <summary>
        /// These transport fields mirror VoucherTransporterDTO, with its Name carried as
        /// TransporterName.
        /// </summary>
        public string TransporterName { get; set; }

        public string VehicleNumber { get; set; }

        public string TrailerNumber { get; set; }

        public string NameOfDriver { get; set; }

        public DateTime? DateLoaded { get; set; }

        public string AddressLoaded { get; set; }

        public string Previous1stProduct { get; set; }

        public string Previous2ndProduct { get; set; }

        public string Previous3rdProduct { get; set; }

        /// <summary>
        /// The cleaning method comes as its id plus MethodName; nothing here links the two.
        /// </summary>
        public int? CleaningMethodId { get; set; }

        public string MethodName { get; set; }

        public string Remarks { get; set; }

        public string FirstSampleNumber { get; set; }

        public string SecondSampleNumber { get; set; }

        /// <summary>
        /// Quality readings are kept as strings, so any number formatting is already applied by
        /// whoever fills them.
        /// </summary>
        public string Humidity { get; set; }

        public string Protein { get; set; }

        public string Fallzahl { get; set; }

        public string Grade { get; set; }

        /// <summary>
        /// Prepared text for TransactionDate; it is not computed from the DateTime and can disagree
        /// with it if only one is set.
        /// </summary>
        public string TransactionDateText { get; set; }

        public string DateLoadedText { get; set; }

        /// <summary>
        /// Signatures come both as strings and as byte arrays; no conversion between the two forms
        /// happens here.
        /// </summary>
        public string SignatureContent { get; set; }
        public string OperatorSignature { get; set; }

        public byte[] SignatureContentArray { get; set; }

        public byte[] OperatorSignatureArray { get; set; }
        public bool HasMultipleWeighing { get; set; }
        /// <summary>
        /// Each weighing time pairs a nullable DateTime with its own text; the text is not derived
        /// here.
        /// </summary>
        public DateTime? FirstWeightTime { get; set; }
        public string FirstWeightTimeText { get; set; }
        public DateTime? SecondWeightTime { get; set; }
        public string SecondWeightTimeText { get; set; }
        /// <summary>
        /// Both lists start null, so a printout with no line items or samples may reach the
        /// consumer as null rather than empty.
        /// </summary>
        public List<VoucherLineItemPrintDTO> VoucherLineItems { get; set; }
        public List<VoucherSampleDTO> VoucherSamples { get; set; }

        public string Storage { get; set; }

        /// <summary>
        /// Null unless assigned; there is no default print setting.
        /// </summary>
        public PrintSettingDTO PrintSetting { get; set; }

        public string SustainabilityInfo { get; set; }
        /// <summary>
        /// Marker text and colour are free strings with no format enforced here.
        /// </summary>
        public string MarkerText { get; set; }
        public string MarkerColor { get; set; }
    }
}
