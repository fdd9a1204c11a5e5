/*
 * Holds the signed-in user's name, display names, sign-on kind and tokens as values the
 * constructor sets once. Every property is get-only, so a changed token means building a new User.
 */
namespace ZallaRa.Models
{
    /// <summary>
    /// The signed-in user and the token the building API accepts for them.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Each argument is stored exactly as given, with no check for null or empty text.
        /// </summary>
        public User(string username, string token, string refreshToken, string firstName, string lastName, string displayName, bool isSSO)
        {
            Username = username;
            Token = token;
            RefreshToken = refreshToken;
            FirstName = firstName;
            LastName = lastName;
            DisplayName = displayName;
            IsSSO = isSSO;
        }

        public string Username { get; }
        public string Token { get; }
        public string RefreshToken { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string DisplayName { get; }
        public bool IsSSO { get; }
    }
}
