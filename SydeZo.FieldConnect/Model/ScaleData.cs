/*
 * Holds one reading: its weight, transaction number and the raw scale text.
 */
namespace SydeZo.FieldConnect.Model
{
    public class ScaleData
    {
        public decimal CurrentWeight { get; set; }
        public int VorgangsNummer { get; set; }
        public string DataFromScale { get; set; }
    }
}
