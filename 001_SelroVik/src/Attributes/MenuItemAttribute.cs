using System;
using SelroVik.ViewModels;

namespace SelroVik.Attributes
{
    /// <summary>
    /// Names the building menu item a tab page stands for (e.g. [MenuItem(BuildingMenuItems.Tasks)]).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MenuItemAttribute : Attribute
    {
        public MenuItemAttribute(BuildingMenuItems item)
        {
            Item = item;
        }

        public BuildingMenuItems Item { get; }
    }
}
