/*
 * Links a stored printout's content to its voucher header by id; the content format is not set
 * here.
 */
using SydeZo.Model;
using System.ComponentModel.DataAnnotations.Schema;

namespace SydeZo.ApiClient.Model
{
    public class VoucherPrintoutDTO : BaseDTO
    {
        public int VoucherHeaderId { get; set; }
        public string Content { get; set; }
    }
}
