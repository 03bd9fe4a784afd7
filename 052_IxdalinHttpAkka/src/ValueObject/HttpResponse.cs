/*
 * Holds a response's numeric status code and its body as text.
 */
namespace Ixdalin.Http.Akka.ValueObject;

public record HttpResponse(int StatusCode, string Content);
