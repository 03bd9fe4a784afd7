/*
 * Asks the UI's cloud data service twice for a user's companies and reads each outcome from the
 * actor system's event stream. The right password lists the companies, and a wrong one gives an
 * error status.
 */
using Akka.Actor;
using Ixdalin.RemotePortal.Akka;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Akka.Features.CloudProvider.Messages.Events;
using SelreDor.UI.Domain.Contract;

namespace CloudConnector.Tests;

[Collection(nameof(UiHost))]
public class RemotePortalTests(UiHost host)
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    [Fact]
    public void Companies_of_a_user_are_listed_and_a_wrong_password_is_refused()
    {
        var events = Inbox.Create(host.System);
        // Subscribing before the requests keeps either MappedUserCompanies event from being
        // missed.
        host.System.EventStream.Subscribe(events.Receiver, MappedUserCompanies.TOPIC);
        var cloudData = host.Services.GetRequiredService<ICloudData>();

        // The portal URL comes from the connector's remoteinfo and passes 003's validator.
        cloudData.RequestUserCompanies(UiHost.User, UiHost.Password);
        var listed = (MappedUserCompanies)events.Receive(Wait);
        Assert.True(listed.Outcome.IsOk);
        // The portal's user data sets the order and the flags: c-1001 is verified and c-1002 is
        // not.
        Assert.Equal(["c-1001", "c-1002"], listed.Outcome.Ok.Select(c => c.RemoteId));
        Assert.Equal([true, false], listed.Outcome.Ok.Select(c => c.Verified));

        cloudData.RequestUserCompanies(UiHost.User, "wrong");
        var refused = (MappedUserCompanies)events.Receive(Wait);
        Assert.Equal(GetCompaniesStatus.WRONG_CREDENTIALS, refused.Outcome.Error);
    }
}
