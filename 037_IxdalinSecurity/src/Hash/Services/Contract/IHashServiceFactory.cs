namespace Ixdalin.Security.Hash.Services.Contract
{
    /// <summary>
    /// Provides a factory an Hash Service
    /// </summary>
    public interface IHashServiceFactory
    {
        /// <summary>
        /// Create an Hash Service
        /// </summary>
        /// <param name="algorithm">The Hash algorithm</param>
        /// <returns>A Hash Service</returns>
        public IHashService CreateHashService(HashAlgorithm algorithm);
    }
}
