namespace HealthMonitor.Akka.BelraRo
{
    /// <summary>
    /// The pub/sub topics the bridge listens on: each is the name of the health monitor message
    /// (or BelraRo request) published under it.
    /// </summary>
    public struct AkkaSettings
    {
        public struct Topics
        {
            public const string MetricsReadingUpdated = nameof(MetricsReadingUpdated);
            public const string ProviderStateUpdated = nameof(ProviderStateUpdated);
            public const string MapHealthProvidersAvailable = nameof(MapHealthProvidersAvailable);
            public const string MappedProviderAvailable = nameof(MappedProviderAvailable);
        }
    }
}
