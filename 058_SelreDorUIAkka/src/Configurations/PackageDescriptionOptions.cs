using JetBrains.Annotations;
using Newtonsoft.Json;
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Configurations
{
    /// <summary>
    /// Represents configuration options for package descriptions.
    /// </summary>
    [PublicAPI]
    public sealed class PackageDescriptionOptions
    {
        /// <summary>
        /// The configuration section key for package description options.
        /// </summary>
        public const string OPTIONS = "PackageDescription";
        /// <summary>
        /// The legacy config file path containing dependencies.
        /// </summary>
        private string _legacyConfig;

        /// <summary>
        /// Dictionary of <b>legacy</b> dependencies, keyed by dependency name.
        /// </summary>
        private IReadOnlyDictionary<string, LegacyDependency> _legacyDependencies;
        /// <summary>
        /// The filename of the package description file.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// The maximum number of retry attempts for package description operations.
        /// </summary>
        public int MaximumRetryAttempts { get; set; }

        /// <summary>
        /// The backoff time in seconds before retrying a package description operation.
        /// </summary>
        public int BackoffTimeInSeconds { get; set; }

        /// <summary>
        /// The factor by which the backoff time is increased with each retry attempt.
        /// </summary>
        public double BackoffTimeIncreaseFactor { get; set; }

        /// <summary>
        /// List of packages types that should be excluded from validation.
        /// </summary>
        public string[] SkipSoftwareModuleTypesValidation { get; set; } = Array.Empty<string>();

        /// <summary>
        /// The package name of the product which had already been installed via installation cdk and will be used as base.
        /// It means it must be considered as the root package which no other packages can remove it
        /// </summary>
        public string SystemManagerPackageName { get; set; } = "Divar IP System Manager";

        /// <summary>
        /// Path to the legacy configuration file.
        /// </summary>
        public string LegacyConfig
        {
            get => _legacyConfig;
                // The file is read at assignment, including during binding. A blank or nonexistent
                // path gives an empty dictionary. LegacyDependencies is null until this runs.
                set
                {
                    _legacyConfig = value;
                    if (!string.IsNullOrWhiteSpace(value) && File.Exists(value))
                    {
                        using var reader = File.OpenText(value);
                        // Keys use the default ordinal comparer, so dependency names are matched
                        // case-sensitively.
                        _legacyDependencies = JsonConvert.DeserializeObject<Dictionary<string, LegacyDependency>>(reader.ReadToEnd());
                    }
                    else
                    {
                        _legacyDependencies = new Dictionary<string, LegacyDependency>();
                    }
                }
        }

        /// <summary>
        /// Dictionary of <b>legacy</b> dependencies, keyed by dependency name.
        /// dependencies are obsolete by V2.
        /// </summary>
        public IReadOnlyDictionary<string, LegacyDependency> LegacyDependencies => _legacyDependencies;

        /// <summary>
        /// GetBackoffTimeInMilliseconds computes the backoff time interval after each retry attempt,
        /// It's useful because it implements a <see href="https://en.wikipedia.org/wiki/Exponential_backoff">Backoff Algorithm</see>
        /// which increases the amount of time between each retry, reducing repetitive load.
        /// </summary>
        /// <returns>
        /// The backoff time interval in milliseconds for the given retry attempt.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public int GetBackoffTimeInMilliseconds(int retryAttempt)
        {
            // Zero is the first attempt. Attempts above MaximumRetryAttempts are accepted and give
            // a negative exponent.
            if (retryAttempt < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(retryAttempt), "Retry attempt must be greater than or equal to 0");
            }

            // The result is in milliseconds, and the exponent shrinks as attempts grow. With 5 s,
            // factor 1.5 and 2 attempts, attempt 0 waits 11250 ms, attempt 1 waits 7500 ms and
            // attempt 2 waits 5000 ms.
            return (int)(this.BackoffTimeInSeconds * Math.Pow(this.BackoffTimeIncreaseFactor, this.MaximumRetryAttempts - retryAttempt) * 1000);
        }
    }
}
