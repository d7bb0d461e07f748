/*
 * Equipment kinds numbered 1 to 4; the default value 0 matches no member.
 */
namespace SydeZo.ApiClient.Model
{
    public enum EquipmentType
    {
        WeighBridgeSimulation = 1,
        HikVisionCamera,
        RHEWAVario84,
        ContinousScale
    }
}
