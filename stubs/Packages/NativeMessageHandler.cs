// Stand-in for the ModernHttpClient package: the platform's native HTTP stack is the framework's
// own HttpClientHandler here.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
