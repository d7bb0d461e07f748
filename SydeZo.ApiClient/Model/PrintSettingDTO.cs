/*
 * Record that carries only the Id it inherits from BaseDTO.
 */
namespace SydeZo.Model
{
    public class PrintSettingDTO : BaseDTO
    {
    }
}
