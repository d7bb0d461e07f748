namespace SydeZo.ApiClient
{
    /// <summary>
    /// Outcome of a post: IsOK on a success status, ResultMessage holds the server's answer.
    /// </summary>
    public class ApiActionResult
    {
        public bool IsOK { get; set; }
        public string ResultMessage { get; set; }
    }
}
