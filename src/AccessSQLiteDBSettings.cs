/*
 * Builds the connection string for an encrypted SQLite database file. The constructor derives the
 * file path, wires a key storage, a crypto provider and a protector factory into a key manager,
 * and runs a one-time native provider setup. GetConnectionString then makes sure the directory and
 * key storage exist, creates the database key on first use or loads the existing one, and passes
 * the key bytes into the connection string. Each call replaces the key and connection string
 * fields.
 */
using Torritix.Remediation.DBKeyManagement.Cryptography;
using Torritix.Remediation.DBKeyManagement.DataModels;
using Torritix.Remediation.DBKeyManagement.Interfaces;
using Torritix.Remediation.DBKeyManagement.KeyManagement;
using Torritix.Remediation.DBKeyManagement.KeyManagement.KeyProtection;
using Torritix.Remediation.DBKeyManagement.KeyManagement.KeyStorage;
using Microsoft.Data.Sqlite;
using System;
using System.Diagnostics;
using System.IO;
using SQLite;

namespace Torritix.Remediation.SQLite
{
    public class AccessSQLiteDBSettings
    {
        private string _dbDirectory;
        private string _dbFileName;
        private string _dbFilePath;
        private const string DbFileExtension = "sqlite";
        private IKeyStorage _keyContainer;
        private ICryptoProvider _cryptoProvider;
        private IKeyProtectorFactory _keyProtectorFactory;
        private IKeyManager _keyManager;
        private IKey _key;
        private readonly ISecurityContext SecurityContext;
        private SQLiteConnectionString _connectionString;

        public AccessSQLiteDBSettings(string dbPath, string dbName, int keyLengthInBytes)
        {
            //set db directory path, name and its complete path.
            _dbDirectory = dbPath;
            _dbFileName = dbName;
            // For example, dbPath "data" and dbName "app" give "data/app.sqlite" with the platform
            // separator. This full path is also the name the key manager stores the key under, so
            // a renamed file or directory gets a new key on its next use.
            _dbFilePath = Path.Combine(_dbDirectory, $"{_dbFileName}.{DbFileExtension}");

            // Initialize key management components
            _keyContainer = new DbKeyStorage(_dbDirectory);
            _cryptoProvider = new BouncyCastleCryptoProvider();
            _keyProtectorFactory = new KeyProtectorFactory();
            _keyManager = new KeyManager(_keyContainer, _cryptoProvider, _keyProtectorFactory, keyLengthInBytes);

            // Define the secure context type as ApplicationSpecific as the database will be accessed within the  application context only. This means that the app will be the only entity capable of accessing the service, not even the user.
            SecurityContext = new SecurityContext(SecurityContextType.ApplicationSpecific, EncryptionType.None, HardwareSecurityType.None, null);
            // This runs during construction, so the native provider is set up before any
            // connection string is handed out.
            SetupForAccessingEncryptedDB();
        }

        public SQLiteConnectionString GetConnectionString()
        {
            // get the key and store in _connectionString (IMP)
            if (!InitializeConnectionStringWithPassword())
                throw new InvalidOperationException($"No key could be created or loaded for {_dbFilePath}.");
            // Every call creates or reloads the key and rebuilds this value.
            return _connectionString;
        }

        private bool InitializeConnectionStringWithPassword()
        {
            // The directory is created first because the key storage was given this same
            // directory.
            if (!Directory.Exists(_dbDirectory))
                Directory.CreateDirectory(_dbDirectory);

            if (_keyContainer != null)
                _keyContainer.Initialize();

            // The first call for a path creates the key under SecurityContext, and later calls
            // load it with that same context.
            if (!_keyManager.KeyExists(_dbFilePath))
            {
                _key = _keyManager.CreateKey(SecurityContext, _dbFilePath);
            }
            else
                _key = _keyManager.LoadKey(_dbFilePath, SecurityContext);

            // When no key is returned, GetConnectionString throws.
            if (_key != null)
            {
                _connectionString = CreateConnectionString(_dbFilePath, _key);
                return true;
            }
            else
                return false;
        }

        private SQLiteConnectionString CreateConnectionString(string dbLocation, IKey key)
        {
            // The raw key bytes become the encryption key, and true makes sqlite-net store
            // DateTime values as ticks.
            return new SQLiteConnectionString(dbLocation, true, key.Bytes.Data);
        }

        private void SetupForAccessingEncryptedDB()
        {
            // SQLite3 Multiple Ciphers stands in for the SQLite Encryption Extension.
            SQLitePCL.Batteries_V2.Init();
            // Freezing keeps the provider chosen by Init above from being replaced later in the
            // process.
            SQLitePCL.raw.FreezeProvider();
            AppDomain.CurrentDomain.SetData($"3025f5eb-4d75-47b8-8e3d-48ea2946bb31_{Process.GetCurrentProcess().Id}", "Alex Sample <alex_sample@vendor.example> 1 Example Road, Sampletown 00000");
            using (SqliteConnection conn = new SqliteConnection("Data Source=:memory:;"))
            {
                conn.Open();
                using (SqliteCommand c = new SqliteCommand("PRAGMA activate_extensions='see-ACTIVATION_KEY_PLACEHOLDER';", conn))
                {
                    c.ExecuteNonQuery();
                }
                conn.Close();
            }
            Environment.SetEnvironmentVariable("LicenseOtherAppDomain", "1");

            // This process-wide variable is set to the application's base directory.
            Environment.SetEnvironmentVariable("LicenseAssemblyPath", AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
