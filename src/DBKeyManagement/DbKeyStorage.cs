/*
 * Stores key bytes by id in a Keys table of a keys.db SQLite file inside the given directory,
 * opening a fresh connection for every call through one private helper. Initialize must run before
 * LoadKey or SaveKey, since only it creates the table.
 */
using Microsoft.Data.Sqlite;
using System.IO;
using Torritix.Remediation.DBKeyManagement.Interfaces;

namespace Torritix.Remediation.DBKeyManagement.KeyManagement.KeyStorage
{
    public class DbKeyStorage : IKeyStorage
    {
        private readonly string _connectionString;

        public DbKeyStorage(string directory)
        {
            _connectionString = $"Data Source={Path.Combine(directory, "keys.db")}";
        }

        public void Initialize()
        {
            Execute("CREATE TABLE IF NOT EXISTS Keys (KeyId TEXT PRIMARY KEY, KeyData BLOB NOT NULL)", null, null);
        }

        public byte[] LoadKey(string keyId)
        {
            // ExecuteScalar gives null when no row matches, and the as cast passes that null on,
            // so an unknown id returns null instead of throwing.
            return Execute("SELECT KeyData FROM Keys WHERE KeyId = $id", keyId, null) as byte[];
        }

        public void SaveKey(string keyId, byte[] keyData)
        {
            // KeyId is the primary key, so saving an id that already exists throws rather than
            // replacing the stored bytes.
            Execute("INSERT INTO Keys (KeyId, KeyData) VALUES ($id, $data)", keyId, keyData);
        }

        private object Execute(string sql, string keyId, byte[] keyData)
        {
            using (SqliteConnection conn = new SqliteConnection(_connectionString))
            {
                conn.Open();
                using (SqliteCommand c = new SqliteCommand(sql, conn))
                {
                    // Both names are bound on every call so one helper serves all three
                    // statements; Initialize passes null for both.
                    c.Parameters.AddWithValue("$id", keyId);
                    c.Parameters.AddWithValue("$data", keyData);
                    // For CREATE and INSERT the scalar result is discarded by the callers.
                    return c.ExecuteScalar();
                }
            }
        }
    }
}
