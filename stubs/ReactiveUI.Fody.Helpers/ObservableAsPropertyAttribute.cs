// Stand-in for ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute (ReactiveUI.Fody.Helpers): marks a get-only
// auto-property of a ReactiveObject whose value comes from an observable given to ToPropertyEx. The ReactiveUI.Fody
// weaver adds the helper field and makes the getter read it.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
        /// <summary>
        /// The name of the ObservableAsPropertyHelper field the weaver adds for a property of this name.
        /// </summary>
        public static string HelperFieldName(string propertyName) => "<" + propertyName + ">k__PropertyHelper";
    }
}
