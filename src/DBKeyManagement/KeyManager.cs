/*
 * Creates and loads fixed-length keys by id using a storage, a random source and a protector
 * factory injected at construction. A new key is generated, passed through the context's protector
 * and saved, while the caller gets the unprotected bytes; loading runs the stored bytes back
 * through Unprotect. A key must therefore be loaded with a context whose protector undoes the one
 * used when it was created.
 */
using Torritix.Remediation.DBKeyManagement.DataModels;
using Torritix.Remediation.DBKeyManagement.Interfaces;

namespace Torritix.Remediation.DBKeyManagement.KeyManagement
{
    public class KeyManager : IKeyManager
    {
        private readonly IKeyStorage _keyStorage;
        private readonly ICryptoProvider _cryptoProvider;
        private readonly IKeyProtectorFactory _keyProtectorFactory;
        private readonly int _keyLengthInBytes;

        public KeyManager(IKeyStorage keyStorage, ICryptoProvider cryptoProvider, IKeyProtectorFactory keyProtectorFactory, int keyLengthInBytes)
        {
            _keyStorage = keyStorage;
            _cryptoProvider = cryptoProvider;
            _keyProtectorFactory = keyProtectorFactory;
            _keyLengthInBytes = keyLengthInBytes;
        }

        public bool KeyExists(string keyId)
        {
            // Loads the whole stored key just to test it for null.
            return _keyStorage.LoadKey(keyId) != null;
        }

        public IKey CreateKey(ISecurityContext context, string keyId)
        {
            // With keyLengthInBytes of 32, for example, this yields 32 random bytes.
            byte[] keyData = _cryptoProvider.GenerateRandomBytes(_keyLengthInBytes);
            // No existence check comes first; with DbKeyStorage a repeated id makes SaveKey throw,
            // and then no key is returned.
            _keyStorage.SaveKey(keyId, _keyProtectorFactory.GetKeyProtector(context).Protect(keyData));
            // The caller gets the raw bytes, not the protected form that was stored.
            return new Key(keyData);
        }

        public IKey LoadKey(string keyId, ISecurityContext context)
        {
            byte[] keyData = _keyStorage.LoadKey(keyId);
            // A missing id yields null instead of an exception.
            return keyData == null ? null : new Key(_keyProtectorFactory.GetKeyProtector(context).Unprotect(keyData));
        }
    }
}
