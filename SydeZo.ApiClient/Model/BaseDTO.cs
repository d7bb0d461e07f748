namespace SydeZo.Model
{
    /// <summary>
    /// Common base of the server's records: each is known by its Id.
    /// </summary>
    public class BaseDTO
    {
        public int Id { get; set; }
    }
}
