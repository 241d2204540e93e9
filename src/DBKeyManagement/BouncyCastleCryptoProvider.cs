/*
 * Supplies the random bytes for new keys from one Bouncy Castle SecureRandom kept for the
 * provider's lifetime.
 */
using Org.BouncyCastle.Security;
using Torritix.Remediation.DBKeyManagement.Interfaces;

namespace Torritix.Remediation.DBKeyManagement.Cryptography
{
    public class BouncyCastleCryptoProvider : ICryptoProvider
    {
        private readonly SecureRandom _random = new SecureRandom();

        /// <summary>
        /// Returns a new array of the given length, fully filled; zero gives an empty array and a
        /// negative length throws when the array is created.
        /// </summary>
        public byte[] GenerateRandomBytes(int length)
        {
            byte[] bytes = new byte[length];
            _random.NextBytes(bytes);
            return bytes;
        }
    }
}
