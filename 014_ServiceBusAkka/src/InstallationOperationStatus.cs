/*
 * Defines the closed set of installation states carried by PackageInstallationStatusChanged, each
 * with a number, a name and a human-readable description handed to EnumerationWithDescription.
 */
using Ixdalin.Foundation;

namespace ServiceBus.Akka;

public class InstallationOperationStatus : EnumerationWithDescription
{
  /// <summary>
  /// Private, so the static fields below are the only instances that can exist.
  /// </summary>
  private InstallationOperationStatus( int value, string name, string description )
    : base( value, name, description )
  {
  }

  public static readonly InstallationOperationStatus UNKNOWN =
    new( 0, nameof( UNKNOWN ), "Unknown Status" );

  public static readonly InstallationOperationStatus STARTED =
    new( 1, nameof( STARTED ), "Confirmation that the request is received." );

  public static readonly InstallationOperationStatus PREPARING =
    new( 2, nameof( PREPARING ), "Preparing to install Software." );

  /// <summary>
  /// Its value is 10, so ordering states by number does not follow the declared sequence:
  /// DOWNLOADING sorts after every FINISHED state, which run from 4 to 9.
  /// </summary>
  public static readonly InstallationOperationStatus DOWNLOADING =
    new( 10, nameof( DOWNLOADING ), "Downloading binaries." );

  public static readonly InstallationOperationStatus INSTALLING =
    new( 3, nameof( INSTALLING ), "Software is being installed." );

  /// <summary>
  /// Values 4 through 9 are the FINISHED outcomes; of these only value 4 reports success, and the
  /// rest name an error cause.
  /// </summary>
  public static readonly InstallationOperationStatus FINISHED_SUCCESS =
    new( 4, nameof( FINISHED_SUCCESS ), "Operation is completed successfully." );

  public static readonly InstallationOperationStatus FINISHED_ERROR =
    new( 5, nameof( FINISHED_ERROR ), "Operation failed (installtion error)." );

  public static readonly InstallationOperationStatus FINISHED_ERROR_ALREADYUPDATED =
    new( 6, nameof( FINISHED_ERROR_ALREADYUPDATED ), "Operation failed (already updated)." );

  public static readonly InstallationOperationStatus FINISHED_ERROR_METADATA =
    new( 7, nameof( FINISHED_ERROR_METADATA ), "Operation failed (matadata missing or invalid)." );

  public static readonly InstallationOperationStatus FINISHED_ERROR_TIMEOUT_METADATA =
    new( 8, nameof( FINISHED_ERROR_TIMEOUT_METADATA ), "Operation failed due to timeout metadata validation." );

  public static readonly InstallationOperationStatus FINISHED_ERROR_DOWNLOADING =
    new( 9, nameof( FINISHED_ERROR_DOWNLOADING ), "Error downloading binaries." );
}
