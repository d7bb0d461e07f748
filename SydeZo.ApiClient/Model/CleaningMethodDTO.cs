/*
 * Record of a cleaning method, with its Id and its MethodName.
 */
namespace SydeZo.Model
{
    public class CleaningMethodDTO : BaseDTO
    {
        public string MethodName { get; set; }
    }
}
