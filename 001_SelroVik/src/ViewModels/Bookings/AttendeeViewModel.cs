using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SelroVik.Helpers;
using Xamarin.Forms;
using ZallaRa.Models;

namespace SelroVik.ViewModels.Bookings
{
    /// <summary>
    /// A person taking part in a booking: a colleague from the directory or a visitor whose details are
    /// typed in.
    /// </summary>
    public class AttendeeViewModel : ReactiveViewModel
    {
        private static readonly string[] AvatarColors = { "#1F78B4", "#33A02C", "#E31A1C", "#FF7F00", "#6A3D9A", "#B15928" };

        public AttendeeViewModel(PersonModel person)
        {
            Email = person?.Email;
            FirstName = person?.FirstName;
            LastName = person?.LastName;
            DisplayName = string.IsNullOrWhiteSpace(person?.DisplayName) ? person?.Email : person.DisplayName;
            Company = person?.CompanyName;

            this.WhenAnyValue(x => x.IsFavourite).Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(FavouriteIcon));
                this.RaisePropertyChanged(nameof(FavouriteIconColor));
            });
        }

        [Reactive] public string Email { get; set; }
        [Reactive] public string FirstName { get; set; }
        [Reactive] public string LastName { get; set; }
        [Reactive] public string DisplayName { get; set; }
        [Reactive] public string Company { get; set; }
        /// <summary>
        /// The name the colleague search box shows and matches (its DisplayMemberPath).
        /// </summary>
        public string Name => DisplayName;
        [Reactive] public bool IsFavourite { get; set; }
        [Reactive] public bool IsAdded { get; set; }
        [Reactive] public bool IsVisitor { get; set; }

        /// <summary>
        /// The reason Validate refused the details; null when they are valid.
        /// </summary>
        [Reactive] public string ErrorText { get; private set; }

        /// <summary>
        /// The avatar's colour, the same for the same e-mail.
        /// </summary>
        public Color Color => Color.FromHex(AvatarColors[(Email ?? "").ToLowerInvariant().Sum(c => c) % AvatarColors.Length]);

        public string FavouriteIcon => IsFavourite ? "star_filled" : "star";

        public Color FavouriteIconColor => App.GetThemeColor(IsFavourite ? "ui-accent" : "ui-text-alternate");

        /// <summary>
        /// A visitor needs a first name, a last name and a valid e-mail; ErrorText says what is missing.
        /// </summary>
        public bool Validate()
        {
            if (string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName))
                ErrorText = ZallaRa.Resources.AppResources.Booking_VisitorNameRequired;
            else if (string.IsNullOrWhiteSpace(Email) || !Email.Trim().IsValidEmail())
                ErrorText = ZallaRa.Resources.AppResources.Booking_InvalidEmail;
            else
                ErrorText = null;
            return ErrorText == null;
        }

        public PersonModel ToPerson() => new PersonModel(Email, FirstName, LastName, DisplayName) { CompanyName = Company };

        /// <summary>
        /// The people kept on the device under the key (those with an e-mail); none when nothing is kept.
        /// </summary>
        public static async Task<IEnumerable<AttendeeViewModel>> LoadCachedAsync(string key)
        {
            try
            {
                var people = await BlobCache.LocalMachine.GetObject<List<PersonModel>>(key);
                return people.Where(p => !string.IsNullOrEmpty(p.Email)).Select(p => new AttendeeViewModel(p)).ToList();
            }
            catch (KeyNotFoundException)
            {
                return Enumerable.Empty<AttendeeViewModel>();
            }
        }

        public static async Task SaveCachedAsync(string key, IEnumerable<AttendeeViewModel> attendees) =>
            await BlobCache.LocalMachine.InsertObject(key, attendees.Select(a => a.ToPerson()).ToList());
    }
}
