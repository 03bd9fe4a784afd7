/*
 * Declares the helpers HttpActor uses to build request body content and full request URLs.
 */
using DMS.Akka.Messages.Commands;

namespace DMS.Akka.Services.Interfaces;
public interface IHttpService
{
    StringContent BuildRequestContent(string body);
    string BuildFinalURL(HttpRequest msg);
}
