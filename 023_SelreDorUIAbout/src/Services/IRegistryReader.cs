/*
 * Reads one named value from a registry subkey as a string.
 */
namespace SelreDor.UI.About.Services;

internal interface IRegistryReader
{
    string Read(string subKye, string valueName);
}
