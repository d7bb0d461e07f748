/*
 * Equipment states numbered 1 to 6; the default value 0 matches no member.
 */
namespace SydeZo.ApiClient.Model
{
    public enum EquipmentStatus
    {
        Created = 1,
        Registered,
        Approved,
        Active,
        Disabled,
        Deleted
    }
}
