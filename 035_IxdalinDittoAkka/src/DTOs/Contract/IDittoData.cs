/*
 * Contract for data objects that expose the Ditto path they belong to.
 */
namespace Ixdalin.Ditto.Akka.DTOs.Contract
{
    internal interface IDittoData
    {
        string Path { get; }
    }
}
