/*
 * Immutable record of a package's name, version and optional owner.
 */
using System;

namespace ServiceBus.Akka.Features.Subscription.DTO;

public record PackageSummary
(string Name, string Version, string? Owner);
