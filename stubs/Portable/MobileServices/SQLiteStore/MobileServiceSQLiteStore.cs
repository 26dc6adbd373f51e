// Stand-in for the Azure Mobile Apps SQLite store: each defined table, the operation queue and the pull positions
// kept as JSON rows keyed by id in a SQLite file in the app's data folder, through Microsoft.Data.Sqlite.
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    public class MobileServiceSQLiteStore : IMobileServiceLocalStore
    {
        readonly string _path;
        readonly HashSet<string> _tables = new HashSet<string> { OperationQueue.TableName, MobileServiceSyncContext.ConfigTableName };
        SqliteConnection _connection;

        public MobileServiceSQLiteStore(string fileName)
        {
            _path = Path.Combine(StandIn.Device.DataFolder, fileName);
        }

        public void DefineTable<T>()
        {
            // A table defined after Initialize gets no SQLite table here, whereas the client
            // library throws when a table is defined after the store has been initialized.
            _tables.Add(MobileServiceSerializer.GetTableName(typeof(T)));
        }

        public void Initialize()
        {
            _connection = new SqliteConnection("Data Source=" + _path);
            _connection.Open();
            foreach (var table in _tables)
            {
                // A single json column holds the whole item, whereas the library's store creates a
                // column for each property of the defined type.
                Execute("CREATE TABLE IF NOT EXISTS [" + table + "] (id TEXT PRIMARY KEY, createdAt TEXT, updatedAt TEXT, version TEXT, json TEXT NOT NULL)");
            }
        }

        public List<JObject> Read(string tableName)
        {
            var items = new List<JObject>();
            lock (_connection)
            {
                using (var command = Command("SELECT json FROM [" + tableName + "] ORDER BY rowid"))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        items.Add((JObject)MobileServiceSerializer.Parse(reader.GetString(0)));
                    }
                }
            }
            return items;
        }

        public JObject Lookup(string tableName, string id)
        {
            lock (_connection)
            {
                using (var command = Command("SELECT json FROM [" + tableName + "] WHERE id = $id", id))
                {
                    var json = command.ExecuteScalar() as string;
                    return json == null ? null : (JObject)MobileServiceSerializer.Parse(json);
                }
            }
        }

        public void Upsert(string tableName, JObject item)
        {
            Execute("INSERT OR REPLACE INTO [" + tableName + "] (id, createdAt, updatedAt, version, json) VALUES ($id, $createdAt, $updatedAt, $version, $json)",
                (string)item["id"], (string)item["createdAt"], (string)item["updatedAt"], (string)item["version"], item.ToString(Formatting.None));
        }

        public void Delete(string tableName, string id)
        {
            Execute("DELETE FROM [" + tableName + "] WHERE id = $id", id);
        }

        void Execute(string sql, params object[] values)
        {
            lock (_connection)
            {
                using (var command = Command(sql, values))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        // A command whose $parameters, in the order they appear, take the given values.
        SqliteCommand Command(string sql, params object[] values)
        {
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            var names = System.Text.RegularExpressions.Regex.Matches(sql, @"\$\w+");
            for (var i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue(names[i].Value, values[i] ?? System.DBNull.Value);
            }
            return command;
        }
    }
}
