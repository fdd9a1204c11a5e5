// Stand-in for ReactiveUI.Fody.Helpers.ReactiveAttribute (ReactiveUI.Fody.Helpers): marks an auto-property of a
// ReactiveObject whose setter the ReactiveUI.Fody weaver rewrites to raise PropertyChanging/PropertyChanged.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
