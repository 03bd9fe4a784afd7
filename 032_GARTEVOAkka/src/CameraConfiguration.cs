/*
 * Holds the path of a JSON file with certificate lookup settings, plus a fallback setting;
 * CreateCameraConfiguration reads both from application configuration. The CertConfig property
 * rereads and parses that file on every access. It returns the fallback when reading or parsing
 * throws, so the decryptor still receives settings.
 */
using System;
using GARTEVO.Akka.Services.Interfaces;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;

namespace GARTEVO.Akka;
public sealed record CameraConfiguration
{
    #region private_constants
    private const string CERTCONFIGPATH = "CertConfigPath";
    private const string DEFAULTCONFIGPROVIDER = "DefaultConfigProvider";
    #endregion


    #region private_properties
    /// <summary>
    /// Fallback returned by GetCertConfig; the constructor always replaces the null! initializer.
    /// </summary>
    private readonly ICertificateService.CertConfig _defaultCertConfig = null!;

    private readonly string certConfigPath;
    #endregion

    #region public_construction
    /// <summary>
    /// Camera Configuration
    /// </summary>
    public CameraConfiguration(
        string certConfigPath,
        ICertificateService.CertConfig DefaultCertConfig)
    {
        this.certConfigPath = certConfigPath;
        _defaultCertConfig = DefaultCertConfig;
    }
    #endregion


    #region public_properties
    /// <summary>
    /// Get the CertConfigPath
    /// </summary>
    public string CertConfigPath => certConfigPath;

    /// <summary>
    /// Get the Certificate Configuration
    /// </summary>
    public ICertificateService.CertConfig CertConfig => GetCertConfig();
    #endregion

    #region public_methods
    /// <summary>
    /// Create a camera configuration
    /// </summary>
    public static CameraConfiguration CreateCameraConfiguration(IConfiguration configuration)
    {
        var certConfigPath = configuration.GetSection(CERTCONFIGPATH);
        // Only the key's own scalar value counts, so a blank value, or a key that holds only child
        // sections, is rejected.
        if (certConfigPath == null || string.IsNullOrWhiteSpace(certConfigPath.Value))
        {
            throw new ArgumentNullException("Missing CertConfigPath  in configuration file section.");
        }

        var defaultCertConfig = configuration.GetSection(DEFAULTCONFIGPROVIDER);
        if (defaultCertConfig == null || string.IsNullOrWhiteSpace(defaultCertConfig.Value))
        {
            throw new ArgumentNullException("Missing DefaultConfigProvider  in configuration file section.");
        }

        // The DefaultConfigProvider value is itself JSON text, parsed into StoreName,
        // StoreLocation and SubjectName.
        var DefaultCertConfig = JsonConvert.DeserializeObject<ICertificateService.CertConfig>(defaultCertConfig.Value);


        return new CameraConfiguration(
                certConfigPath.Value,
                DefaultCertConfig);
    }
    #endregion

    #region private_methodes
    /// <summary>
    /// Get Cert config based on configPath
    /// </summary>
    private ICertificateService.CertConfig GetCertConfig()
    {
        try
        {
            // The file is read on each access, so edits to it apply to the next decryption without
            // rebuilding this record. A missing file or bad JSON lands in the catch.
            return JsonConvert.DeserializeObject<ICertificateService.CertConfig>(System.IO.File.ReadAllText(CertConfigPath))!;
        }
        catch (Exception)
        { 
            return _defaultCertConfig;
        }

    }
    #endregion

}
