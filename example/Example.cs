/*
 * Opens the settings' database in the directory given by args[0], appends args[1] to a notes table
 * and prints every note stored so far.
 */
#:project ../src/Torritix.Remediation.SQLite.csproj
using SQLite;
using Torritix.Remediation.SQLite;

AccessSQLiteDBSettings settings = new AccessSQLiteDBSettings(args[0], "app", 32);
using (SQLiteConnection db = new SQLiteConnection(settings.GetConnectionString()))
{
    db.Execute("CREATE TABLE IF NOT EXISTS notes (text TEXT)");
    // The ? placeholder binds args[1] as a parameter, so its text is never spliced into the SQL.
    db.Execute("INSERT INTO notes (text) VALUES (?)", args[1]);
    foreach (string text in db.QueryScalars<string>("SELECT text FROM notes"))
    {
        Console.WriteLine(text);
    }
}
