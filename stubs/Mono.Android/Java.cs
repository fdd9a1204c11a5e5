// Stand-in for the Java interop base types of Mono.Android (Java.Lang.Object, Java.Lang.String) and the
// Android.Runtime attributes the app's Android head names.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    /// <summary>A Java string, as the Google Play tasks hand results over.</summary>
    public sealed class String : Object
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
