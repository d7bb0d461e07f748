/*
 * Carries an access token string with its user and lifetime; the issued and expires times stay as
 * unparsed strings.
 */
namespace SydeZo.ApiClient.Authorization
{
    public class AccessToken
    {
        public int Expiration { get; set; }
        public string Token { get; set; }
        public string Username { get; set; }
        public string UserId { get; set; }
        public string Issued { get; set; }
        public string Expires { get; set; }
    }
}
