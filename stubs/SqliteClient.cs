// Stand-in for Mono's SQLite client, which no registry serves here: it hands on to Microsoft.Data.Sqlite.
namespace Mono.Data.SqliteClient
{
    /// <summary>Opens "URI=file:path" as Mono's client does.</summary>
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        public SqliteConnection(string connectionString)
            : base("Data Source=" + connectionString.Substring(connectionString.IndexOf("file:") + 5)) { }
    }
}
