/*
 * Immutable snapshot of one interface's addresses, MAC, description and OperationalStatus.
 */
using System.Net.NetworkInformation;

namespace SelreDor.UI.Akka.Features.NetworkInterfaces.DTOs;

public sealed record NetworkInterfaceDetails
(
	string Name,
	string IPv6,
	string IPv4,
	string MAC,
	string Description,
	OperationalStatus Status
);
