/*
 * Declares the contracts the key manager is assembled from: raw key storage by id, a random byte
 * source, protectors that wrap and unwrap key bytes chosen per security context, and the manager
 * itself.
 */
using Torritix.Remediation.DBKeyManagement.DataModels;

namespace Torritix.Remediation.DBKeyManagement.Interfaces
{
    public interface IKey
    {
        KeyBytes Bytes { get; }
    }

    /// <summary>
    /// Declares no members, so GetKeyProtector learns nothing from it without a cast to a concrete
    /// type.
    /// </summary>
    public interface ISecurityContext
    {
    }

    public interface IKeyStorage
    {
        void Initialize();
        /// <summary>
        /// KeyManager treats a null result as "no such key" in both KeyExists and LoadKey.
        /// </summary>
        byte[] LoadKey(string keyId);
        void SaveKey(string keyId, byte[] keyData);
    }

    public interface ICryptoProvider
    {
        byte[] GenerateRandomBytes(int length);
    }

    public interface IKeyProtector
    {
        byte[] Protect(byte[] keyData);
        byte[] Unprotect(byte[] keyData);
    }

    public interface IKeyProtectorFactory
    {
        IKeyProtector GetKeyProtector(ISecurityContext context);
    }

    public interface IKeyManager
    {
        bool KeyExists(string keyId);
        IKey CreateKey(ISecurityContext context, string keyId);
        IKey LoadKey(string keyId, ISecurityContext context);
    }
}
