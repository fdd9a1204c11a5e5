using Newtonsoft.Json;

namespace ZallaRa.Models
{
    public class PersonModel
    {
        public PersonModel(string email) : this(email, null, null, null)
        {
        }

        [JsonConstructor]
        public PersonModel(string email, string firstName, string lastName, string displayName)
        {
            Email = email;
            FirstName = firstName;
            LastName = lastName;
            DisplayName = displayName;
        }

        public string Email { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string DisplayName { get; }
        public string CompanyName { get; set; }
    }

    public class VisitModel
    {
    }
}
