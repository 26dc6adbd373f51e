// Stand-in for the backend's table controllers and database: /tables/{table} with incremental reads, inserts,
// version-checked updates and soft deletes, each signed-in user's rows kept apart in a SQLite file.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

static class Tables
{
    static readonly string[] SystemColumns = { "id", "createdAt", "updatedAt", "version", "deleted" };

    public static void Map(WebApplication app, TableStore store)
    {
        app.MapGet("/tables/{table}", (HttpRequest request, string table) =>
        {
            var user = Backend.UserOf(request);
            if (user == null)
            {
                return Backend.Error(401, "Sign in first.");
            }
            // Only an "updatedAt ge datetimeoffset'…'" clause is read from $filter and any other
            // condition is ignored, whereas an OData table controller applies the whole filter.
            var filter = Regex.Match(request.Query["$filter"].ToString(), @"updatedAt ge datetimeoffset'([^']+)'");
            var since = filter.Success ? DateTimeOffset.Parse(filter.Groups[1].Value, CultureInfo.InvariantCulture) : DateTimeOffset.MinValue;
            var skip = int.TryParse(request.Query["$skip"], out var s) ? s : 0;
            var top = int.TryParse(request.Query["$top"], out var t) ? t : 50;
            var includeDeleted = request.Query["__includeDeleted"] == "true";
            return Backend.Json(200, new JsonArray(store.Query(user, table, since, includeDeleted, skip, top).ToArray<JsonNode>()));
        });

        app.MapPost("/tables/{table}", async (HttpRequest request, string table) =>
        {
            var user = Backend.UserOf(request);
            if (user == null)
            {
                return Backend.Error(401, "Sign in first.");
            }
            var item = OwnProperties(await Backend.ReadBody(request), out var id);
            id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id;
            var existing = store.Find(user, table, id);
            if (existing != null)
            {
                return Backend.Json(409, existing);
            }
            item["createdAt"] = Now();
            return Backend.Json(201, store.Save(user, table, id, item, false));
        });

        app.MapPatch("/tables/{table}/{id}", async (HttpRequest request, string table, string id) =>
        {
            var user = Backend.UserOf(request);
            var existing = user == null ? null : store.Find(user, table, id);
            var refused = Refuse(request, user, existing);
            if (refused != null)
            {
                return refused;
            }
            foreach (var (name, value) in OwnProperties(await Backend.ReadBody(request), out _))
            {
                existing[name] = value?.DeepClone();
            }
            return Backend.Json(200, store.Save(user, table, id, existing, false));
        });

        app.MapDelete("/tables/{table}/{id}", (HttpRequest request, string table, string id) =>
        {
            var user = Backend.UserOf(request);
            var existing = user == null ? null : store.Find(user, table, id);
            return Refuse(request, user, existing) ?? Backend.Json(200, store.Save(user, table, id, existing, true));
        });
    }

    // 401 without a user, 404 for a missing or deleted item, 412 with the server's item when If-Match names another version.
    static IResult Refuse(HttpRequest request, string user, JsonObject existing)
    {
        if (user == null)
        {
            return Backend.Error(401, "Sign in first.");
        }
        if (existing == null || (bool)existing["deleted"])
        {
            return Backend.Error(404, "The item does not exist.");
        }
        var ifMatch = request.Headers.IfMatch.ToString().Trim('"');
        if (ifMatch.Length > 0 && ifMatch != (string)existing["version"])
        {
            return Backend.Json(412, existing);
        }
        return null;
    }

    // The item's own properties; the server keeps the system columns (matched in any case, as the app's DTOs
    // may spell them "Id" or "UpdatedAt").
    static JsonObject OwnProperties(JsonObject body, out string id)
    {
        id = null;
        var item = new JsonObject();
        foreach (var (name, value) in body)
        {
            var system = SystemColumns.FirstOrDefault(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
            if (system == "id")
            {
                id = (string)value;
            }
            else if (system == null)
            {
                item[name] = value?.DeepClone();
            }
        }
        return item;
    }

    public static string Now()
    {
        return DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
    }
}

class TableStore
{
    readonly SqliteConnection _connection;

    public TableStore(string path)
    {
        _connection = new SqliteConnection("Data Source=" + path);
        _connection.Open();
        Command("CREATE TABLE IF NOT EXISTS items (user TEXT, tbl TEXT, id TEXT, updatedAt TEXT, deleted INTEGER, json TEXT, PRIMARY KEY (user, tbl, id))").ExecuteNonQuery();
    }

    public List<JsonObject> Query(string user, string table, DateTimeOffset since, bool includeDeleted, int skip, int top)
    {
        lock (_connection)
        {
            var command = Command("SELECT json FROM items WHERE user = $user AND tbl = $tbl AND updatedAt >= $since AND (deleted = 0 OR $all)"
                + " ORDER BY updatedAt, id LIMIT $top OFFSET $skip",
                ("$user", user), ("$tbl", table), ("$since", since.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)),
                ("$all", includeDeleted), ("$top", top), ("$skip", skip));
            var items = new List<JsonObject>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    items.Add(JsonNode.Parse(reader.GetString(0)).AsObject());
                }
            }
            return items;
        }
    }

    public JsonObject Find(string user, string table, string id)
    {
        lock (_connection)
        {
            var json = Command("SELECT json FROM items WHERE user = $user AND tbl = $tbl AND id = $id", ("$user", user), ("$tbl", table), ("$id", id)).ExecuteScalar() as string;
            return json == null ? null : JsonNode.Parse(json).AsObject();
        }
    }

    // Stores the item with its id, a new version and updatedAt, and its deleted flag, and answers it.
    public JsonObject Save(string user, string table, string id, JsonObject item, bool deleted)
    {
        item["id"] = id;
        item["updatedAt"] = Tables.Now();
        item["version"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        item["deleted"] = deleted;
        lock (_connection)
        {
            Command("INSERT OR REPLACE INTO items (user, tbl, id, updatedAt, deleted, json) VALUES ($user, $tbl, $id, $updatedAt, $deleted, $json)",
                ("$user", user), ("$tbl", table), ("$id", id), ("$updatedAt", (string)item["updatedAt"]), ("$deleted", deleted), ("$json", item.ToJsonString())).ExecuteNonQuery();
        }
        return item;
    }

    SqliteCommand Command(string sql, params (string Name, object Value)[] parameters)
    {
        var command = _connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
        {
            command.Parameters.AddWithValue(name, value);
        }
        return command;
    }
}
