/*
 * Extension hook for service bus dependencies that adds nothing, ignores the configuration and
 * returns the same collection for chaining.
 */
namespace ServiceBus.Akka.Configuration;

using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
  public static IServiceCollection ConfigureServiceCollectionServiceBus(this IServiceCollection services, IConfiguration configuration) => services;
}
