/*
 * Holds a token reply read with System.Text.Json. The attributes map each property to a
 * lower-camel JSON key, such as "token", "expires" or "userGroupId", whatever the C# names are.
 */
using System.Text.Json.Serialization;

namespace SydeZo.FieldConnect.Model
{
    public class AccessToken
    {
        [JsonPropertyName("token")]
        public string Token { get; set; }

        [JsonPropertyName("expires")]
        public DateTime Expires { get; set; }

        [JsonPropertyName("username")]
        public string Username { get; set; }
        [JsonPropertyName("userId")]
        public string UserId { get; set; }

        [JsonPropertyName("userGroupId")]
        public string UserGroupId { get; set; }

        [JsonPropertyName("expiration")]
        public int Expiration { get; set; }
    }
    
}
