/*
 * Wraps one SubscriptionEntity for binding. Each property reads from the entity and writes
 * straight through to it, then raises a change notification, so the entity always holds the edited
 * values. RemoveSubscriptionCommand passes this wrapper to App.RemoveSubscription.
 */
using System.Reactive;
using SelroVik.Data.Entities;
using ReactiveUI;

namespace SelroVik.ViewModels
{
    /// <summary>
    /// One account: an API code and the user signed in to it, kept in the local database as a
    /// SubscriptionEntity.
    /// </summary>
    public class SubscriptionViewModel : ReactiveObject
    {
        public SubscriptionEntity Entity { get; }

        /// <summary>
        /// Removes this account (the drawer's swipe "Swipe_Delete").
        /// </summary>
        public ReactiveCommand<Unit, Unit> RemoveSubscriptionCommand { get; }

        /// <summary>
        /// Starts from a new, empty entity.
        /// </summary>
        public SubscriptionViewModel() : this(new SubscriptionEntity())
        {
        }

        public SubscriptionViewModel(SubscriptionEntity entity)
        {
            Entity = entity;
            RemoveSubscriptionCommand = ReactiveCommand.CreateFromTask(() => App.RemoveSubscription(this));
        }

        public string ApiCode
        {
            get => Entity.ApiCode;
            set
            {
                Entity.ApiCode = value;
                // With no argument, ReactiveUI takes the property name from the caller, here
                // ApiCode. The other setters work the same way.
                this.RaisePropertyChanged();
            }
        }

        public string Name
        {
            get => Entity.Name;
            set
            {
                Entity.Name = value;
                this.RaisePropertyChanged();
            }
        }

        public string Username
        {
            get => Entity.Username;
            set
            {
                Entity.Username = value;
                this.RaisePropertyChanged();
            }
        }

        public int LastSelectedBuildingId
        {
            get => Entity.LastSelectedBuildingId;
            set
            {
                Entity.LastSelectedBuildingId = value;
                this.RaisePropertyChanged();
            }
        }
    }
}
