using Microsoft.AspNetCore.Builder;
using Microsoft.Win32;
using S3Bucket.Stub;
using SelreDor.UI.Resources;
using Tests.Shared;

namespace UISetup.Tests;

/// <summary>
/// The setup wizard's operation-mode step with online software: the UI's AutoUpdater (058) reads the bucket of its
/// "GeneralOperationModes" source (the S3 stand-in over a folder of this test, where the UI's own settings point) and
/// downloads what it offers into the UI's AutoUpdate store, where the operation-mode scanner validates it.
/// </summary>
public sealed class OnlineSoftwareTests : UiTestKit
{
    private const string SetupKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";

    private readonly string _bucket = Directory.CreateTempSubdirectory("bucket-").FullName;
    private readonly string _store = Directory.CreateTempSubdirectory("auto-update-").FullName;
    private readonly WebApplication _bucketServer;

    public OnlineSoftwareTests()
    {
        // On its own address, which the UI's appsettings.json names for its source and its online check.
        _bucketServer = S3BucketServer.Build([$"--Folder={_bucket}"]);
        _bucketServer.StartAsync().Wait(Wait);
    }

    protected override Dictionary<string, string?> Settings()
    {
        var settings = base.Settings();
        // Relative, as in the UI's own settings, while the scanners hand the picker full paths.
        settings["AutoUpdate:Path"] = Path.GetRelativePath(Environment.CurrentDirectory, _store);
        return settings;
    }

    [Fact]
    public void A_signed_operation_mode_in_the_online_bucket_is_downloaded_and_offered_and_one_whose_signature_fails_is_not()
    {
        // The bucket's layout: <filter>/<Name>_<Version>_OpMode/OpModeDescription.json with its files, the mode's
        // package folders beside it.
        var group = Path.Combine(_bucket, "GeneralOperationModes");
        Drive.WriteOperationMode("GARTEVO", "2.1.0", "Gartevo", group);
        Drive.WriteOperationMode("VRM", "3.0.0", "Vrm", group, description => description["DisplayName"] = "VRM changed");
        // The step lists modes once the Commander has reported the installed packages (named by their display info).
        Installed.Add(("selredor-commander", "9.0.0"));
        File.WriteAllText(Path.Combine(Baseline, "PackageDisplayInfo.json"), "{\"PackageName\":\"Divar IP System Manager\",\"ComponentName\":\"selredor-commander\"}");
        Registry.SetValue(SetupKey, "SystemSetupStep", 3, RegistryValueKind.DWord);
        var site = StartSite();

        var page = site.Pages.Render<SelreDor.UI.Pages.SystemSetup.Index>();

        var downloaded = Path.Combine(_store, "GeneralOperationModes", "GeneralOperationModes");
        page.WaitForAssertion(() =>
        {
            Assert.Equal(SoftwareSelectionResource.TITLE_OPERATION_MODE, page.Find("h1").TextContent.Trim());
            var row = Assert.Single(page.FindAll("table tbody tr").Where(x => x.QuerySelector("input[type=radio]") is not null));
            Assert.Contains("GARTEVO", row.TextContent);
            Assert.Equal("2.1.0", row.QuerySelector("#selectGARTEVO .dropdown-toggle-button")!.TextContent.Trim());
            // The version picker names a version in the AutoUpdate store by where it came from.
            Assert.Contains(VersionPickerResource.ONLINE_REPOSITORY, row.QuerySelector("#selectGARTEVO .tooltip-text")!.TextContent);
        }, TimeSpan.FromSeconds(60));
        Assert.True(File.Exists(Path.Combine(downloaded, "Gartevo", "gartevo.json.zip")));
        Assert.True(File.Exists(Path.Combine(downloaded, "VRM_3.0.0_OpMode", "OpModeDescription.json")));
    }

    protected override void AfterAll()
    {
        base.AfterAll();
        _bucketServer.StopAsync().Wait(Wait);
    }
}
