/*
 * Carries a username and password pair, with no validation or serialization attributes.
 */
namespace SydeZo.FieldConnect.Model
{
    public class LoginModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
