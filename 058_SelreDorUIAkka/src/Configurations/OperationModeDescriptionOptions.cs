using Newtonsoft.Json;
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Configurations
{
    /// <summary>
    /// Represents configuration options for operation mode descriptions.
    /// </summary>
    public sealed class OperationModeDescriptionOptions
    {
        /// <summary>
        /// The configuration section key for operation mode description options.
        /// </summary>
        public const string OPTIONS = "OperationModeDescription";

        /// <summary>
        /// The legacy config file path containing dependencies.
        /// </summary>
        private string _legacyConfig;

        /// <summary>
        /// Dictionary of <b>legacy</b> dependencies, keyed by dependency name.
        /// </summary>
        private IReadOnlyDictionary<string, LegacyDependency> _legacyDependencies;
        /// <summary>
        /// The filename of the operation mode description file.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// The maximum number of retry attempts for operation mode description operations.
        /// </summary>
        public int MaximumRetryAttempts { get; set; }

        /// <summary>
        /// The backoff time in seconds before retrying an operation mode description operation.
        /// </summary>
        public int BackoffTimeInSeconds { get; set; }

        /// <summary>
        /// The factor by which the backoff time is increased with each retry attempt.
        /// </summary>
        public double BackoffTimeIncreaseFactor { get; set; }

        /// <summary>
        /// Path to the legacy configuration file.
        /// </summary>
        public string LegacyConfig
        {
            get => _legacyConfig;
            // The file is read as soon as the path is assigned, including during configuration
            // binding. A blank or nonexistent path yields an empty dictionary. LegacyDependencies
            // stays null until this setter runs.
            set
            {
                _legacyConfig = value;
                if (!string.IsNullOrWhiteSpace(value) && File.Exists(value))
                {
                    using var reader = File.OpenText(value!);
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
            // Zero is the first attempt. Attempts above MaximumRetryAttempts pass and give a
            // negative exponent.
            if (retryAttempt < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(retryAttempt), "Retry attempt must be greater than or equal to 0");
            }

            // The result is in milliseconds and the exponent counts down. With 2 s, factor 2 and 3
            // attempts, attempt 0 waits 16000 ms and attempt 3 waits 2000 ms. Attempt 4 gives 1000
            // ms.
            return (int)(this.BackoffTimeInSeconds * Math.Pow(this.BackoffTimeIncreaseFactor, this.MaximumRetryAttempts - retryAttempt) * 1000);
        }
    }
}
