/*
 * Holds the values the key manager passes around: a security context describing how a key is
 * protected, and a key wrapping its raw bytes.
 */
using Torritix.Remediation.DBKeyManagement.Interfaces;

namespace Torritix.Remediation.DBKeyManagement.DataModels
{
    /// <summary>
    /// Each of these three enums has a single member, so every context built from them is the same
    /// combination.
    /// </summary>
    public enum SecurityContextType
    {
        ApplicationSpecific
    }

    public enum EncryptionType
    {
        None
    }

    public enum HardwareSecurityType
    {
        None
    }

    /// <summary>
    /// All four properties are set once in the constructor and have no setters, so a context cannot
    /// change after creation.
    /// </summary>
    public class SecurityContext : ISecurityContext
    {
        public SecurityContext(SecurityContextType contextType, EncryptionType encryptionType, HardwareSecurityType hardwareSecurityType, string userId)
        {
            ContextType = contextType;
            EncryptionType = encryptionType;
            HardwareSecurityType = hardwareSecurityType;
            UserId = userId;
        }

        public SecurityContextType ContextType { get; }
        public EncryptionType EncryptionType { get; }
        public HardwareSecurityType HardwareSecurityType { get; }
        public string UserId { get; }
    }

    public class KeyBytes
    {
        public byte[] Data { get; set; }
    }

    public class Key : IKey
    {
        /// <summary>
        /// Keeps the caller's array itself rather than a copy, so later writes to that array show
        /// through Bytes.Data.
        /// </summary>
        public Key(byte[] data)
        {
            Bytes = new KeyBytes { Data = data };
        }

        public KeyBytes Bytes { get; }
    }
}
