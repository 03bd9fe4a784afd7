/*
 * Registers the signature services and one singleton hash service per listed algorithm in the
 * dependency container.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;
using SelreDor.Security.Akka.Features.Signature.Services.Contracts;
using SelreDor.Security.Akka.Features.Signature.Services;
using SelreDor.Security.Akka.Features.Hash.Services.Contracts;
using System.Security.Cryptography;

namespace SelreDor.Security.Akka.Configurations
{
    [ExcludeFromCodeCoverage]
    public static class ServiceCollection
    {
        /// <summary>
        /// Each key is the service type a consumer resolves, and each value is the algorithm its
        /// instance is created for; adding an algorithm means adding an entry here.
        /// </summary>
        private static readonly IDictionary<Type, HashAlgorithmName> _hashAlgorithmName = new Dictionary<Type, HashAlgorithmName> {
            { typeof(IHashServiceSHA256), HashAlgorithmName.SHA256 },
            { typeof(IHashServiceSHA512), HashAlgorithmName.SHA512 },
        };

        public static IServiceCollection ConfigureServiceCollectionSecurityManager(this IServiceCollection services)
        {
            _ = services.AddSingleton<ISignatureService, SignatureService>();
            _ = services.AddSingleton<ISignatureFileSplitter, SignatureJsonFileSplitter>();

            foreach (var item in _hashAlgorithmName)
                _ = services.AddSingleton(item.Key, IHashService.CreateHashService(item.Value));

            return services;
        }
    }
}
