using System.Collections.Generic;

namespace SydeZo.ApiClient.Model
{
    /// <summary>
    /// A device of a station; EquipmentProperties holds its settings by name (see
    /// EquipmentPropertyParams).
    /// </summary>
    public class EquipmentDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public EquipmentStatus Status { get; set; }
        public EquipmentType Type { get; set; }
        public string IPAddress { get; set; }
        public List<EquipmentPropertyDTO> EquipmentProperties { get; set; } = new List<EquipmentPropertyDTO>();
    }
}
