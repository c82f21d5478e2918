// Stand-in for Android's contacts provider on SQLite (Android.Provider, .Database, ContentResolver,
// CursorLoader, CursorAdapter) and for Android.Net.Uri. The database is databases/contacts2.db.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Database;
using Android.Views;
using Android.Widget;
using Microsoft.Data.Sqlite;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => new Uri(baseUri.text.TrimEnd('/') + "/" + pathSegment);
        /// <summary>
        /// A URI without a slash, such as a tel: one, gives its whole text here, where Android
        /// gives null for an opaque URI.
        /// </summary>
        public string LastPathSegment => text.Substring(text.LastIndexOf('/') + 1);
        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class ContactsContract
    {
        public const string Authority = "com.android.contacts";
        static Net.Uri Content(string path) => Net.Uri.Parse("content://" + Authority + "/" + path);

        public static class RawContacts
        {
            public static Net.Uri ContentUri => Content("raw_contacts");
        }

        public static class Data
        {
            public static Net.Uri ContentUri => Content("data");
        }

        public static class Contacts
        {
            public static Net.Uri ContentUri => Content("contacts");

            public static class InterfaceConsts
            {
                public const string DisplayName = "display_name";
            }

            public static class Photo
            {
                public const string ContentDirectory = "photo";
            }
        }

        public static class CommonDataKinds
        {
            public static class Phone
            {
                public static Net.Uri ContentUri => Content("data/phones");

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string DisplayName = "display_name";
                    public const string Number = "data1";
                    public const string ContactId = "contact_id";
                    public const string PhotoId = "photo_id";
                }
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }
        bool MoveToPosition(int position);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }

    /// <summary>The rows of a query, read at once.</summary>
    class Cursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows = new List<object[]>();
        int position = -1;

        public Cursor(SqliteDataReader reader)
        {
            columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
            while (reader.Read())
            {
                var row = new object[columns.Length];
                reader.GetValues(row);
                rows.Add(row);
            }
        }

        public int Count => rows.Count;

        public bool MoveToPosition(int position)
        {
            this.position = Math.Clamp(position, -1, Count);
            return position >= 0 && position < Count;
        }

        public string GetString(int columnIndex) => rows[position][columnIndex] is DBNull ? null : Convert.ToString(rows[position][columnIndex]);
        /// <summary>
        /// A NULL column throws InvalidCastException here, where Android's cursor returns 0.
        /// </summary>
        public long GetLong(int columnIndex) => Convert.ToInt64(rows[position][columnIndex]);
        public void Close() => rows.Clear();

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = Array.IndexOf(columns, columnName);
            return index >= 0 ? index : throw new ArgumentException("column '" + columnName + "' does not exist");
        }
    }
}

namespace Android.Content
{
    public static class ContentUris
    {
        public static Net.Uri WithAppendedId(Net.Uri contentUri, long id) => Net.Uri.WithAppendedPath(contentUri, id.ToString());
    }

    public class ContentProviderResult : Java.Lang.Object
    {
        internal ContentProviderResult(Net.Uri uri) { Uri = uri; }
        public Net.Uri Uri { get; }
        public override string ToString() => "ContentProviderResult(uri=" + Uri + ")";
    }

    public class ContentProviderOperation : Java.Lang.Object
    {
        Net.Uri uri;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, int> backReferences = new Dictionary<string, int>();

        public static Builder NewInsert(Net.Uri uri) => new Builder(new ContentProviderOperation { uri = uri });

        /// <summary>Inserts the values, back references replaced by the ids of earlier results.</summary>
        internal ContentProviderResult Apply(SqliteConnection db, List<ContentProviderResult> results)
        {
            var row = new Dictionary<string, object>(values);
            foreach (var reference in backReferences)
                row[reference.Key] = long.Parse(results[reference.Value].Uri.LastPathSegment);
            var insert = db.CreateCommand();
            insert.CommandText = $"INSERT INTO {uri.LastPathSegment} ({string.Join(", ", row.Keys)}) VALUES ({string.Join(", ", row.Keys.Select(k => "$" + k))}); SELECT last_insert_rowid()";
            foreach (var value in row)
                insert.Parameters.AddWithValue("$" + value.Key, value.Value ?? DBNull.Value);
            return new ContentProviderResult(ContentUris.WithAppendedId(uri, (long)insert.ExecuteScalar()));
        }

        public class Builder
        {
            readonly ContentProviderOperation operation;
            internal Builder(ContentProviderOperation operation) { this.operation = operation; }

            public Builder WithValue(string key, Java.Lang.Object value)
            {
                // Every value is kept as its text, where Android keeps the type it was given.
                operation.values[key] = value?.ToString();
                return this;
            }

            public Builder WithValueBackReference(string key, int previousResult)
            {
                operation.backReferences[key] = previousResult;
                return this;
            }

            public ContentProviderOperation Build() => operation;
        }
    }

    public class ContentResolver
    {
        static SqliteConnection db;

        /// <summary>Raw contacts and their data rows; the phones view joins each number to its contact's name.</summary>
        static SqliteConnection Db
        {
            get
            {
                if (db != null)
                    return db;
                string folder = Path.Combine(Device.DataDir, "databases");
                Directory.CreateDirectory(folder);
                db = new SqliteConnection("Data Source=" + Path.Combine(folder, "contacts2.db"));
                db.Open();
                db.CreateCollation("LOCALIZED", (a, b) => string.Compare(a, b, StringComparison.CurrentCulture));
                var schema = db.CreateCommand();
                schema.CommandText = @"
CREATE TABLE IF NOT EXISTS raw_contacts (_id INTEGER PRIMARY KEY, account_type TEXT, account_name TEXT);
CREATE TABLE IF NOT EXISTS data (_id INTEGER PRIMARY KEY, raw_contact_id INTEGER REFERENCES raw_contacts, mimetype TEXT, data1 TEXT, data2 TEXT, data3 TEXT);
CREATE VIEW IF NOT EXISTS phones AS
  SELECT phone._id, phone.raw_contact_id AS contact_id, name.data1 AS display_name, phone.data1, phone.data2, phone.data3,
         NULL AS photo_id, NULL AS photo_thumb_uri, 1 AS has_phone_number
  FROM data phone LEFT JOIN data name ON name.raw_contact_id = phone.raw_contact_id AND name.mimetype = 'vnd.android.cursor.item/name'
  WHERE phone.mimetype = 'vnd.android.cursor.item/phone_v2';";
                schema.ExecuteNonQuery();
                return db;
            }
        }

        /// <summary>
        /// The authority is ignored; each operation's table comes from its own URI.
        /// </summary>
        public ContentProviderResult[] ApplyBatch(string authority, IList<ContentProviderOperation> operations)
        {
            lock (Device.Lock)
            {
                var results = new List<ContentProviderResult>();
                using var transaction = Db.BeginTransaction();
                foreach (var operation in operations)
                    results.Add(operation.Apply(Db, results));
                transaction.Commit();
                return results.ToArray();
            }
        }

        /// <summary>The selection and sort order go to SQL as given; the table is the URI's last segment.</summary>
        public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            lock (Device.Lock)
            {
                var query = Db.CreateCommand();
                // The selectionArgs are never bound, unlike Android, which fills the selection's ?
                // marks with them, and a null projection throws here instead of selecting every
                // column.
                query.CommandText = $"SELECT {string.Join(", ", projection)} FROM {uri.LastPathSegment}"
                    + (selection != null ? " WHERE " + selection : "") + (sortOrder != null ? " ORDER BY " + sortOrder : "");
                using var reader = query.ExecuteReader();
                return new Cursor(reader);
            }
        }
    }

    public class CursorLoader : Java.Lang.Object
    {
        readonly Context context;
        readonly Net.Uri uri;
        readonly string[] projection, selectionArgs;
        readonly string selection, sortOrder;

        public CursorLoader(Context context, Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            (this.context, this.uri, this.projection, this.selection, this.selectionArgs, this.sortOrder) = (context, uri, projection, selection, selectionArgs, sortOrder);
        }

        public Java.Lang.Object LoadInBackground() => (Java.Lang.Object)context.ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
    }
}

namespace Android.Widget
{
    public abstract class CursorAdapter : BaseAdapter
    {
        readonly Content.Context context;
        readonly ICursor cursor;

        protected CursorAdapter(Content.Context context, ICursor c) { this.context = context; cursor = c; }

        /// <summary>
        /// A null cursor throws here, where Android's adapter counts 0.
        /// </summary>
        public override int Count => cursor.Count;
        public abstract View NewView(Content.Context context, ICursor cursor, ViewGroup parent);
        public abstract void BindView(View view, Content.Context context, ICursor cursor);

        public override Java.Lang.Object GetItem(int position) => cursor.MoveToPosition(position) ? (Java.Lang.Object)cursor : null;
        public override long GetItemId(int position) => cursor.MoveToPosition(position) ? cursor.GetLong(cursor.GetColumnIndexOrThrow("_id")) : 0;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A position the cursor can't reach goes unchecked here, where Android's adapter
            // throws IllegalStateException.
            cursor.MoveToPosition(position);
            var view = convertView ?? NewView(context, cursor, parent);
            BindView(view, context, cursor);
            return view;
        }
    }
}
