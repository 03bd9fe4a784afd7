/*
 * Declares a credential store keyed by application name, where a save takes a user name with
 * secret and comment bytes and a read returns them. Each operation reports its outcome as a result
 * struct holding a success flag and any exception. Each struct converts implicitly to and from a
 * matching tuple, so implementations can return tuple literals such as (false, ex).
 */
namespace SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts
{
    public interface ICredentialManager
    {
        SaveCredentialResult SaveCredential(
        string applicationName,
        string userName,
        byte[] secretBytes,
        byte[] commentBytes);

        ReadCredentialResult ReadCredential(
            string applicationName);

        DeleteCredentialResult DeleteCredential(
            string applicationName);

        public record struct SaveCredentialResult(
            bool Success,
            System.Exception? Exception)
        {
            public static implicit operator (bool, System.Exception?)(SaveCredentialResult value) =>
                (value.Success, value.Exception);

            public static implicit operator SaveCredentialResult((bool, System.Exception?) value) =>
                new(value.Item1, value.Item2);
        }

        /// <summary>
        /// Item1 is the user name, Item2 the secret bytes and Item3 the comment bytes, as filled by
        /// the registry-backed implementation. On failure that implementation gives an empty
        /// string, two empty arrays, false and the exception.
        /// </summary>
        public record struct ReadCredentialResult(
            string Item1,
            byte[] Item2,
            byte[] Item3,
            bool Success,
            System.Exception? Exception)
        {
            public static implicit operator (string, byte[], byte[], bool, System.Exception?)(ReadCredentialResult value) =>
                (value.Item1, value.Item2, value.Item3, value.Success, value.Exception);

            public static implicit operator ReadCredentialResult((string, byte[], byte[], bool, System.Exception?) value) =>
                new(value.Item1, value.Item2, value.Item3, value.Item4, value.Item5);
        }

        /// <summary>
        /// Item1 is the success flag and Item2 the exception, in the same order as Success and
        /// Exception in the other two results.
        /// </summary>
        public record struct DeleteCredentialResult(
            bool Item1,
            System.Exception? Item2)
        {
            public static implicit operator (bool, System.Exception?)(DeleteCredentialResult value) =>
                (value.Item1, value.Item2);

            public static implicit operator DeleteCredentialResult((bool, System.Exception?) value) =>
                new(value.Item1, value.Item2);
        }
    }
}
