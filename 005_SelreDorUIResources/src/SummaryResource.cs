/*
 * Holds the type and serial number label keys, read through Localizer<SummaryResource>.Keys.
 */
namespace SelreDor.UI.Resources;

public class SummaryResource
{
    public readonly string TYPE;
    public readonly string SERIAL_NUMBER;

    public SummaryResource()
    {
        TYPE = "Lbl_Type";
        SERIAL_NUMBER = "Lbl_SerialNumber";
    }
}
