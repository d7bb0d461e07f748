/*
 * Pairs a setting's name with its value, both kept as strings.
 */
namespace SydeZo.ApiClient.Model
{
    public class EquipmentPropertyDTO
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
