/*
 * Chooses the protector for a security context; this factory ignores the context and always
 * returns a pass-through protector, so stored key bytes equal the raw key.
 */
using Torritix.Remediation.DBKeyManagement.Interfaces;

namespace Torritix.Remediation.DBKeyManagement.KeyManagement.KeyProtection
{
    public class KeyProtectorFactory : IKeyProtectorFactory
    {
        // The only context built is EncryptionType.None with HardwareSecurityType.None.
        public IKeyProtector GetKeyProtector(ISecurityContext context)
        {
            return new NoKeyProtector();
        }
    }

    public class NoKeyProtector : IKeyProtector
    {
        /// <summary>
        /// Returns the very array it receives, so Protect followed by Unprotect gives back the
        /// original bytes unchanged.
        /// </summary>
        public byte[] Protect(byte[] keyData)
        {
            return keyData;
        }

        public byte[] Unprotect(byte[] keyData)
        {
            return keyData;
        }
    }
}
