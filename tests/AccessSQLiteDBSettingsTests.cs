/*
 * Checks that settings for a directory and name give a keyed connection string, that the database
 * file does not hold inserted text in readable form, that new settings for the same name get the
 * same key back, and that a different name gets a different key which cannot read the first
 * database.
 */
using System;
using System.IO;
using SQLite;
using Xunit;

namespace Torritix.Remediation.SQLite.Tests
{
    public class AccessSQLiteDBSettingsTests
    {
        [Fact]
        public void GetConnectionStringKeysEachDatabaseAndLoadsTheKeyAgain()
        {
            // A fresh GUID-named temporary folder ensures no key or database survives from an
            // earlier run.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "db");
            SQLiteConnectionString first = new AccessSQLiteDBSettings(dir, "app", 32).GetConnectionString();
            Assert.Equal(Path.Combine(dir, "app.sqlite"), first.DatabasePath);
            Assert.Equal(32, ((byte[])first.Key).Length);
            using (SQLiteConnection db = new SQLiteConnection(first))
            {
                db.Execute("CREATE TABLE notes (text TEXT)");
                db.Execute("INSERT INTO notes VALUES (?)", "plain note");
            }
            // Reading the raw file as text and not finding the inserted string shows the stored
            // content is not kept in readable form.
            Assert.DoesNotContain("plain note", File.ReadAllText(first.DatabasePath));

            SQLiteConnectionString again = new AccessSQLiteDBSettings(dir, "app", 32).GetConnectionString();
            // A second settings object for the same directory and name must reload the saved key,
            // and the read below proves that key still opens the data.
            Assert.Equal(first.Key, again.Key);
            using (SQLiteConnection db = new SQLiteConnection(again))
            {
                Assert.Equal("plain note", db.ExecuteScalar<string>("SELECT text FROM notes"));
            }

            SQLiteConnectionString other = new AccessSQLiteDBSettings(dir, "other", 32).GetConnectionString();
            Assert.NotEqual(first.Key, other.Key);
            // Constructor and first query both run inside the lambda, so a failure at either step
            // satisfies the assertion.
            SQLiteException e = Assert.Throws<SQLiteException>(() => new SQLiteConnection(new SQLiteConnectionString(first.DatabasePath, true, other.Key)).ExecuteScalar<string>("SELECT text FROM notes"));
            Assert.Equal("file is not a database", e.Message);
        }
    }
}
