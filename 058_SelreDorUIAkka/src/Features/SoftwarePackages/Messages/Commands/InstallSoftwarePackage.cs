using System;
using System.IO;

using SelreDor.UI.CrossCutting.Messages.Contract;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands;

/// <summary>
/// Install command for a single package. Each instance gets a fresh Guid as its message identifier.
/// </summary>
public sealed record InstallSoftwarePackage : MessageIdentifiable<Guid>
{

	/// <summary>
	/// Leaves every string null and Timeout at TimeSpan.Zero, so the settable properties must be
	/// filled in after construction.
	/// </summary>
	public InstallSoftwarePackage()
		: base(Guid.NewGuid())
	{
	}

	/// <summary>
	/// Constructor of <see cref="InstallSoftwarePackage"/>
	/// </summary>
	/// <param name="name">Name of software packages</param>
	/// <param name="softwareVersion">Version of software packages</param>
	/// <param name="metadataFilePath">Software package metadata file path</param>
	/// <param name="componentName">Software package installed component name</param>
	/// <param name="timeout">The maximum time for install command to complete</param>
	/// <param name="fullPath">Full path of software package</param>
	public InstallSoftwarePackage(string name, string softwareVersion, string metadataFilePath, string componentName, TimeSpan timeout, string fullPath)
		: base(Guid.NewGuid())
	{
		// Values are stored as given, with no null or empty checks.
		PackageName = name;
		SoftwareVersion = softwareVersion;
		MetadataFilePath = metadataFilePath;
		ComponentName = componentName;
		Timeout = timeout;
		FullPath = fullPath;
	}

	/// <summary>
	/// Name of package.
	/// </summary>
	public string PackageName { get; set; }

	/// <summary>
	/// Name of component.
	/// </summary>
	public string ComponentName { get; set; }

	/// <summary>
	/// Version of package.
	/// </summary>
	public string SoftwareVersion { get; set; }

	/// <summary>
	/// Path to the Software Package metadata file
	/// </summary>
	public string MetadataFilePath { get; set; }

	/// <summary>
	/// The maximum time for install command to complete
	/// </summary>
	public TimeSpan Timeout { get; set; }

	/// <summary>
	/// Full Path to executable file.
	/// </summary>
	public string FullPath { get; set; }
}
