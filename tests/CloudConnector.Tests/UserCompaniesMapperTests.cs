/*
 * Creates UserCompaniesMapper actors directly from options and checks how each answers
 * CollectUserCompanies. A valid https URL yields an HttpRequest, and any other URL yields an
 * INVALID_URL outcome.
 */
using Akka.Actor;
using Akka.TestKit.Xunit2;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.RemotePortal.Akka;
using Ixdalin.RemotePortal.Akka.Http.Actors;
using Ixdalin.RemotePortal.Akka.Http.Configurations;
using Ixdalin.RemotePortal.Akka.Messages.Commands;
using Ixdalin.RemotePortal.Akka.Messages.Events;

namespace CloudConnector.Tests;

/// <summary>
/// A configured portal URL (RemotePortalHttp:Url) goes through 003's validator before any request.
/// </summary>
public class UserCompaniesMapperTests : TestKit
{
    [Fact]
    public void A_configured_portal_url_is_validated_before_the_companies_are_asked_for()
    {
        var accepted = Sys.ActorOf(UserCompaniesMapper.CreateProps(new RemotePortalHttpOptions { Url = "https://portal.example.com/api/" }));
        var id = Guid.NewGuid();
        accepted.Tell(new CollectUserCompanies(id, "a", "b"));
        // The mapper replies to the test actor, the implicit sender of Tell. The path
        // user/companies is appended to the configured URL.
        var request = ExpectMsg<HttpRequest>();
        Assert.Equal("https://portal.example.com/api/user/companies", request.URL);
        // The user "a" and password "b" go into an Authorization header with the Basic scheme.
        Assert.Equal("Basic YTpi", request.Headers["Authorization"]);

        // Each URL breaks one rule: plain http, an explicit port, or a host without a dot.
        foreach (var url in new[] { "http://portal.example.com/", "https://portal.example.com:8443/", "https://localhost/" })
        {
            // The URL is fixed by the props, so each URL needs an actor of its own.
            var refused = Sys.ActorOf(UserCompaniesMapper.CreateProps(new RemotePortalHttpOptions { Url = url }));
            refused.Tell(new CollectUserCompanies(id, "a", "b"));
            var collected = ExpectMsg<CollectedUserCompanies>();
            Assert.Equal(GetCompaniesStatus.INVALID_URL, collected.Outcome.Error);
        }
    }
}
