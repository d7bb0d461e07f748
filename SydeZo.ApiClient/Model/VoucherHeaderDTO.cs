/*
 * Carries one voucher header: weighings, ids of linked parties and products next to their nested
 * objects, vehicle and camera image data, and customer approval and handling flags. The
 * constructor fills three of the nested objects; every other member starts at its type's default
 * until set by whoever builds or deserializes the object. Nothing in the class keeps the id
 * properties in step with the nested objects.
 */
using SydeZo.Model;
using System;
using System.ComponentModel.DataAnnotations;

namespace SydeZo.ApiClient.Model
{
    public class VoucherHeaderDTO : BaseDTO
    {
        /// <summary>
        /// Starts empty, so CustomerName reads as an empty string rather than null until something
        /// assigns null to it.
        /// </summary>
        string _customerName = String.Empty;

        /// <summary>
        /// Type, Handler and Product are created up front so code can reach into them without null
        /// checks; Recipient and Supplier get no such object and stay null until assigned.
        /// </summary>
        public VoucherHeaderDTO()
        {
            this.Type = new VoucherTypeDTO();
            this.Handler = new HandlerDTO();
            this.Product = new ProductDTO();
        }

        public string VoucherNo { get; set; }

        /// <summary>
        /// TypeId, HandlerId and ProductId sit beside the Type, Handler and Product objects;
        /// setting one side leaves the other unchanged.
        /// </summary>
        public int TypeId { get; set; }

        public DateTime TransactionDate { get; set; }

        public int? RecipientId { get; set; }

        public int? StockRecipientId { get; set; }

        /// <summary>
        /// Shows the weight with exactly three decimals, also while editing; for example 12.5 is
        /// shown as 12.500.
        /// </summary>
        [DisplayFormat(DataFormatString = "{0:0.000}", ApplyFormatInEditMode = true)]
        public decimal LoadWeight { get; set; }

        /// <summary>
        /// Nullable, unlike LoadWeight, so an offload weight that has not been taken stays null
        /// rather than 0.
        /// </summary>
        [DisplayFormat(DataFormatString = "{0:0.000}", ApplyFormatInEditMode = true)]
        public decimal? OffloadWeight { get; set; }

        [DisplayFormat(DataFormatString = "{0:0.000}", ApplyFormatInEditMode = true)]
        public decimal NetWeight { get; set; }

        [DisplayFormat(DataFormatString = "{0:0.000}", ApplyFormatInEditMode = true)]
        public decimal EstimatedNetWeight { get; set; }

        public int HandlerId { get; set; }

        public int ProductId { get; set; }

        public int? StockRecepientProductId { get; set; }

        public int? SupplierId { get; set; }

        public int VoucherStatusId { get; set; }

        public bool MarkedForDeleting { get; set; }

        public string VehicleRegistrationNo { get; set; }

        /// <summary>
        /// The image id is nullable while name and content are plain strings, so a missing image is
        /// null in all three.
        /// </summary>
        public int? VehicleImageID { get; set; }
        public string VehicleImageName { get; set; }
        public string VehicleImageContent { get; set; }
        public bool ApprovedByCustomer { get; set; }
        public bool SignedByCustomer { get; set; }
        public bool DeliveryRejected { get; set; }
        public bool MarkedForDrying { get; set; }

        [DisplayFormat(DataFormatString = "{0:0.000}", ApplyFormatInEditMode = true)]
        public decimal FinalWeight { get; set; }

        public bool SustainableProduct { get; set; }
        public bool HasMultipleWeighing { get; set; }
        public int SourceScaleId { get; set; }

        public int? CustomerId { get; set; }

        public int? ProductVariantSortId { get; set; }

        /// <summary>
        /// Assigned 0 explicitly, which is also the int default.
        /// </summary>
        public int WeighbridgeNotificationID { get; set; } = 0;

        public string FrontCamImagePath { get; set; }
        public string FrontCamImageData { get; set; }
        public string BackCamImagePath { get; set; }
        public string BackCamImageData { get; set; }
        /// <summary>
        /// Both numbers are nullable, so either can be left unset independently of the other.
        /// </summary>
        public int? VorgangsNumber { get; set; }
        public int? VorgangsNumber2 { get; set; }
        public string FrontVehicleNumber { get; set; }
        public string BackVehicleNumber { get; set; }
        public string CustomerName { get => _customerName; set => _customerName = value; }
        public VoucherTypeDTO Type { get; set; }
        public HandlerDTO Handler { get; set; }
        public ProductDTO Product { get; set; }
        public RecipientDTO Recipient { get; set; }

        public SupplierDTO Supplier { get; set; }
        public int FlowTypeId { get; set; }
        public string FlowTypeName { get; set; }
        /// <summary>
        /// Null until the matching weighing has a recorded time.
        /// </summary>
        public DateTime? FirstWeightTime { get; set; }
        public DateTime? SecondWeightTime { get; set; }
    }
}
