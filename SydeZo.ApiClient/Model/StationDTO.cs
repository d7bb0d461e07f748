namespace SydeZo.ApiClient.Model
{
    /// <summary>
    /// A weighing station; Status 4 is active.
    /// </summary>
    public class StationDTO
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public int Status { get; set; }
        public string StationKey { get; set; }
    }
}
