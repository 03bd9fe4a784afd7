/*
 * Defines the four HTTP verbs a request can carry as fixed instances of the Enumeration base, each
 * with a numeric value and a name.
 */
using Ixdalin.Foundation;

namespace Ixdalin.Http.Akka;

public class HttpRequestType : Enumeration
{
    public HttpRequestType(){}
    
    private HttpRequestType(int value, string name) : base(value, name)
    {
    }

    public static readonly HttpRequestType PUT = new(1, "PUT");
    public static readonly HttpRequestType POST = new(2, "POST");
    public static readonly HttpRequestType DELETE = new(3, "DELETE");
    public static readonly HttpRequestType GET = new(4, "GET");
}
