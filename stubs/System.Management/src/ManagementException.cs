// Stand-in for System.Management.ManagementException and ManagementStatus (WMI's errors), as the stand-in raises them.
namespace System.Management;

public enum ManagementStatus
{
    NoError = 0,
    NotFound = unchecked((int)0x80041002),
    InvalidParameter = unchecked((int)0x80041008),
    NotSupported = unchecked((int)0x8004100C),
    InvalidNamespace = unchecked((int)0x8004100E),
    InvalidClass = unchecked((int)0x80041010),
    InvalidQuery = unchecked((int)0x80041017),
}

public class ManagementException : SystemException
{
    internal ManagementException(ManagementStatus errorCode, string message) : base(message)
    {
        ErrorCode = errorCode;
        HResult = (int)errorCode;
    }

    public ManagementStatus ErrorCode { get; }
}
