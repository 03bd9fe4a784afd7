/*
 * Declares an empty _Imports class whose protected Execute method does nothing.
 */
namespace SelreDor.UI.NetworkSettings;
public class _Imports
{
    protected void Execute()
    {
    }
}
