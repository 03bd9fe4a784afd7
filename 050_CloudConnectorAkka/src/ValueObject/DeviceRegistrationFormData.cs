using System;
using System.Text;

namespace CloudConnector.Akka.ValueObject
{
    public record DeviceRegistrationFormData
    {
        private readonly String _username;
        private readonly String _password;

        /// <summary>
        /// Stores the Base64 of the UTF-8 bytes, so "abc" becomes "YWJj". A null password throws.
        /// </summary>
        public DeviceRegistrationFormData(String username, String password)
        {
            _username = username;
            _password = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));
        }

        public String Username => _username;
        public String Password => _password;

    }
}
