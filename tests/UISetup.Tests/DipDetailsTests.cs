using System.IO.Abstractions;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using AngleSharp.Dom;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Resources;
using SelreDor.UI.ViewModels.Package;
using ServiceBus.Akka;
using ServiceBus.Akka.Features.Subscription.Messages.Commands;
using ServiceBus.Akka.Features.Subscription.Messages.Events;
using Tests.Shared;

namespace UISetup.Tests;

/// <summary>
/// The DIP details page (071's Pages/DIPDetails) on a device with an operation mode: its packages list (the installed
/// packages the Commander reports, named by their display info, and the versions the scanners find on a drive) and the
/// installation of a selected version through 058's installer, 021's mappers and the SDK to the Commander, whose
/// progress comes back to the page's progress modal.
/// </summary>
public sealed class DipDetailsTests : UiTestKit
{
    [Fact]
    public void The_page_lists_the_installed_package_with_its_newer_version_and_installs_it_with_progress()
    {
        OperationMode = "GARTEVO";
        Installed.Add(("gartevo", "2.1.0"));
        File.WriteAllText(Path.Combine(Baseline, "PackageDisplayInfo.json"), "{\"PackageName\":\"Gartevo\",\"ComponentName\":\"gartevo\"}");
        Drive.WritePackage("Gartevo", "gartevo", "2.2.0");
        var installations = SubscribedProbe(Sys, SelreDorInstallCommand.TOPIC);
        var site = StartSite(services => services.AddSingleton<IFileSystem>(Drive));

        var page = site.Pages.Render<SelreDor.UI.Pages.DIPDetails.Index>();

        // The installed version and the newer one found on the drive.
        page.WaitForAssertion(() =>
        {
            var row = page.Find("#table-software-packages tbody tr");
            Assert.Equal(new[] { "Gartevo", "2.1.0" }, row.QuerySelectorAll("td").Take(2).Select(x => x.TextContent.Trim()));
            Assert.Contains("2.2.0", row.QuerySelector("#selectgartevo .dropdown-toggle-button")!.TextContent);
        }, Wait);

        // Choose it, install, confirm.
        page.Find("#checkboxGartevo").Change(true);
        page.WaitForAssertion(() =>
        {
            page.FindAll("button").First(x => x.TextContent.Trim() == SoftwareSelectionResource.INSTALL_BUTTON_SOFTWARE_PACKAGES).Click();
            Assert.Contains("2.2.0", page.Find("#modalConfirmationInstall #software-details").TextContent);
        }, Wait);
        page.Find("#modalConfirmationInstall #btnYES").Click();

        var command = installations.ExpectMsg<SelreDorInstallCommand>(Wait);
        Assert.Equal(("gartevo", "2.2.0"), (command.PackageName, command.PackageVersion));

        // The Commander's installation domain reports progress.
        var mediator = DistributedPubSub.Get(Sys).Mediator;
        page.WaitForAssertion(() =>
        {
            mediator.Tell(new Publish(PackageInstallationStatusChanged.TOPIC, new PackageInstallationStatusChanged(command.CorrelationId,
                command.InstallationCorrelationId, "Gartevo", "2.2.0", "Gartevo", InstallationOperationStatus.INSTALLING, "installing",
                "gartevo", "2.2.0", "Gartevo component", 50, command.Timeout)));
            var progress = page.Find("#modalInstallationProgress");
            Assert.Contains("Gartevo", progress.QuerySelector("#software-details")!.TextContent);
            Assert.Contains("Gartevo component", progress.QuerySelector("h5")!.TextContent);
            Assert.Equal("141.37", progress.QuerySelector("circle.progress-circle")!.GetAttribute("stroke-dashoffset"));
        }, Wait);
    }

    [Fact]
    public void The_packages_list_offers_versions_in_numeric_order_and_selects_the_newest()
    {
        // As the packages list does: the installed package, then each version the scanners report.
        var package = SoftwarePackageViewModel.Create("Gartevo", "1.8.0", false, "ReleaseNotes");
        foreach (var version in new[] { "1.9.0", "1.10.0" })
            package.AddOrReplaceAvailableVersion(PackageInstallerViewModel.Create("Gartevo", version, "", $"/drive/Gartevo/{version}",
                $"/drive/Gartevo/{version}/gartevo.zip", "gartevo", TimeSpan.FromMinutes(30), "", "", 1));

        Assert.Equal("1.10.0", package.VersionSelectedToInstall);
        Assert.Equal(new[] { "1.9.0", "1.10.0" }, package.GetAvailableVersions().Select(x => x.AvailableVersion));
    }
}
