/*
 * Wraps the single boolean outcome of a validation check.
 */
namespace SydeZo.ApiClient.Authorization
{
    public class ApiValidationResult
    {
        public bool Result { get; set; }
    }
}
