/*
 * Single-use actor that relays one MappedUserCompanies result to ICloudConnectorHubHelper and then
 * stops itself. Two ReceiveAsync handlers are chosen by outcome. An error is logged, turned into a
 * RegistrationResult through ConvertStatus and reported as a processed registration. A success
 * passes the company list on. CreateProps builds the actor with the hub helper as its constructor
 * argument.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation;
using Ixdalin.RemotePortal.Akka;
using SelreDor.UI.Akka.Features.CloudProvider.Messages.Events;
using SelreDor.UI.Domain.DTOs;
using SelreDor.UI.Domain.Enumerations;
using SelreDor.UI.SignalR.CloudConnector;

namespace SelreDor.UI.Akka.Features.Notification.Actors;

/// <summary>
/// Notifies the cloud connector hub about the outcome of obtaining the user companies
/// </summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal sealed class RemotePortalNotifyActor : ReceiveActor
{
	public const string NAME = "RemotePortalNotifyActor";

	private readonly ICloudConnectorHubHelper _cloudConnectorHubHelper;
	private readonly ILoggingAdapter _log;

	public RemotePortalNotifyActor(ICloudConnectorHubHelper cloudConnectorHubHelper)
	{
		_cloudConnectorHubHelper = cloudConnectorHubHelper.ThrowIfNull();
		_log = Context.GetLogger();

		// Handlers are matched by predicate in registration order. A message whose outcome is
		// neither error nor ok matches neither handler and goes unhandled.
		ReceiveAsync<MappedUserCompanies>(msg => msg.Outcome.IsError, async msg =>
		{
			_log.Info(NAME, nameof(GetCompaniesStatus), msg.Outcome.Error.Name ?? "");
			GetCompaniesStatus getCompaniesStatus = msg.Outcome.Error;
			RegistrationResult registrationResult = new(ConvertStatus(getCompaniesStatus), getCompaniesStatus.Success, getCompaniesStatus.Description);
			await _cloudConnectorHubHelper.CloudConnectorRegistrationProcessedAsync(registrationResult);
			// The pill is sent only after the awaited hub call completes, so the notification
			// finishes before shutdown.
			Self.Tell(PoisonPill.Instance);
		});

		ReceiveAsync<MappedUserCompanies>(msg => msg.Outcome.IsOk, async msg =>
		{
			await _cloudConnectorHubHelper.UserCompaniesObtainedAsync(msg.Outcome.Ok);
			Self.Tell(PoisonPill.Instance);
		});
	}

	public static Props CreateProps(ICloudConnectorHubHelper hubHelper)
	{
		return Props.Create<RemotePortalNotifyActor>(hubHelper);
	}

	/// <summary>
	/// Matches on the status name. Any name not listed falls back to UNKNOWN.
	/// </summary>
	public static RegisterStatus ConvertStatus(GetCompaniesStatus status)
	{
		// Matching compares strings, so Name must equal the field name exactly, including case.
		return status.Name switch
		{
			nameof(GetCompaniesStatus.SUCCESS) => RegisterStatus.UNKNOWN,
			nameof(GetCompaniesStatus.UNKNOWN) => RegisterStatus.UNKNOWN,
			nameof(GetCompaniesStatus.WRONG_CREDENTIALS) => RegisterStatus.WRONG_CREDENTIALS,
			nameof(GetCompaniesStatus.SERVICE_UNAVAILABLE) => RegisterStatus.SERVICE_UNAVAILABLE,
			nameof(GetCompaniesStatus.INVALID_URL) => RegisterStatus.INVALID_REMOTE_PORTAL_URL,
			_ => RegisterStatus.UNKNOWN,
		};
	}
}
