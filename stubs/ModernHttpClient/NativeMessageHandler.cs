// Stand-in for ModernHttpClient.NativeMessageHandler (ModernHttpClient): on a phone it sends through the platform's own HTTP stack;
// here the requests go through .NET's HttpClientHandler, which it is.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
