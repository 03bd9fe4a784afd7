/*
 * A closed set of four HTTP verbs as Enumeration instances, with values 1 to 4 and names taken
 * from nameof. The private constructor limits valued instances to these fields.
 */
using Ixdalin.Foundation;

namespace DMS.Akka.Messages.Commands;

public sealed class HttpRequestType : Enumeration
{
    public HttpRequestType() { }

    private HttpRequestType(int value, string name) : base(value, name) { }

    public static readonly HttpRequestType PUT = new(1, nameof(PUT));
    public static readonly HttpRequestType POST = new(2, nameof(POST));
    public static readonly HttpRequestType DELETE = new(3, nameof(DELETE));
    public static readonly HttpRequestType GET = new(4, nameof(GET));
}
