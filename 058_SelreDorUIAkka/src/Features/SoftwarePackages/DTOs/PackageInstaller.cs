using System;
using System.Collections.Generic;
using System.Linq;

using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.DTOs;

/// <summary>
/// PackageInstaller information for deployment
/// </summary>
/// <param name="PackageName">Name of package</param>
/// <param name="ComponentName">Name of component</param>
/// <param name="Version">Version of package.</param>
/// <param name="MetadataFilePath">Path to the Software Package metadata file.</param>
/// <param name="Timeout">The maximum time for install command to complete.</param>
/// <param name="FullPath">FullPath to the Software Package.</param>
/// <param name="License">License type.</param>
/// <param name="Dependencies">Dependencies by dictionary.</param>
public sealed record PackageInstaller (string PackageName, 
                                        string ComponentName, 
                                        string Version, 
                                        string MetadataFilePath, 
                                        TimeSpan Timeout, 
                                        string FullPath, 
                                        string License, 
                                        IReadOnlyDictionary<string, Dependency> Dependencies)
{
	/// <summary>
	/// Try to get dependencies by name/path
	/// </summary>
	public bool GetDependency(string dependencyName, out Dependency dependency)
	{

		if (Dependencies != null)
			return Dependencies.TryGetValue(dependencyName, out dependency);
		else
		{
			dependency = null;
			return false;
		}

	}

	/// <summary>
	/// Try to get dependencies by names/paths
	/// </summary>
	public bool GetDependency(IEnumerable<string> dependencyName, out Dependency dependency)
	{
		var isEnable = false;
		dependency = null;

		if (Dependencies != null)
		{
			// Takes the first entry in dictionary enumeration order whose key is listed, not the
			// first listed name. Keys are matched by Contains without an explicit comparer.
			var searchDependency = Dependencies
									.FirstOrDefault(x => dependencyName.Contains(x.Key));

			// With no match, the default pair has a null Value. An entry whose stored value is
			// null is also treated as not found.
			if (searchDependency.Value != null)
			{
				dependency = searchDependency.Value;
				isEnable = true;
			}
		}

		return isEnable;
	}

	/// <summary>
	/// Needs a non-null Dependencies. Keys are compared ignoring case, and the result is a new
	/// dictionary using the default key comparer.
	/// </summary>
	public IReadOnlyDictionary<string, Dependency> GetFilteredDependencies(IEnumerable<string> removeDependencies) => Dependencies.Where(x => !removeDependencies.Contains(x.Key, StringComparer.InvariantCultureIgnoreCase)).ToDictionary(x => x.Key, x => x.Value);

	/// <summary>
	/// Validate operative system
	/// </summary>
	public bool ValidateOperativeSystem(IEnumerable<string> operativeSystem, string operativeSystemVersion)
	{
		// True only when a dependency matches, the version parses and Validate returns false.
		// "10.0.19045" parses, but "10" or "Win10" fails TryParse and gives false.
		if (GetDependency(operativeSystem, out var dependency) && System.Version.TryParse(operativeSystemVersion, out var version))
			return !dependency.Validate(version);

		return false;
	}
}
