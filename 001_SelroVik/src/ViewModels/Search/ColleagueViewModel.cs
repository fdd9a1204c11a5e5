/*
 * Wraps a directory PersonModel for display, using the display name or, failing that, the first
 * and last names joined and trimmed. The command opens the guided colleague search for this
 * person.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using ZallaRa.Models;

namespace SelroVik.ViewModels.Colleagues
{
    /// <summary>
    /// A colleague from the directory, e.g. a favourite; tapping one looks for where they are booked.
    /// </summary>
    public class ColleagueViewModel : ReactiveViewModel
    {
        public ColleagueViewModel(PersonModel model)
        {
            Model = model;
            // The email is escaped so characters such as @ or + survive the query string. A null
            // email is sent as an empty value.
            FindCommand = new Command(async () =>
                await App.Navigate($"searchquestions?searchtype={Search.SearchType.Colleague}&colleague={Uri.EscapeDataString(Email ?? "")}", true));
        }

        public PersonModel Model { get; }

        public string Email => Model.Email;

        public string Username => Model.Email;

        public string Name => string.IsNullOrWhiteSpace(Model.DisplayName) ? $"{Model.FirstName} {Model.LastName}".Trim() : Model.DisplayName;

        public string Department => Model.CompanyName;

        public ICommand FindCommand { get; }

        public override string ToString() => Name;
    }
}
