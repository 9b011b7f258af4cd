// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which has no build for this machine.
// It keeps only the members the program calls and hands the work on to SQLite through Mono's
// Mono.Data.Sqlite provider: the database file the program opens is an SQLite file, and the
// program's SQL runs as written.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;

namespace System.Data.SqlServerCe
{
    public enum ResultSetOptions
    {
        None = 0,
        Scrollable = 2
    }

    public class SqlCeConnection
    {
        private readonly string dataSource;
        internal DbConnection inner;

        public SqlCeConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            object source;
            // Only Data Source is read; other keys SQL Server Compact honours, such as Password,
            // are ignored here.
            dataSource = builder.TryGetValue("Data Source", out source) ? (string)source : "";
        }

        public void Open()
        {
            // SQL CE refuses a missing file; SQLite would create an empty one instead.
            if (!File.Exists(dataSource))
                throw new InvalidOperationException("The database file cannot be found: " + dataSource);
            inner = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection();
            inner.ConnectionString = "Data Source=" + dataSource;
            inner.Open();
        }

        public void Close()
        {
            if (inner != null) inner.Close();
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(this);
        }
    }

    public class SqlCeParameterCollection
    {
        private readonly DbCommand command;

        internal SqlCeParameterCollection(DbCommand command)
        {
            this.command = command;
        }

        public void AddWithValue(string parameterName, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }

    public class SqlCeCommand : IDisposable
    {
        private readonly DbCommand inner;

        internal SqlCeCommand(SqlCeConnection connection)
        {
            // SQL Server Compact creates commands on a closed connection and fails only when they
            // run; this stub throws already here.
            if (connection.inner == null)
                throw new InvalidOperationException("The connection is not open.");
            inner = connection.inner.CreateCommand();
            Parameters = new SqlCeParameterCollection(inner);
        }

        public string CommandText
        {
            get { return inner.CommandText; }
            set { inner.CommandText = value; }
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options)
        {
            List<object[]> rows = new List<object[]>();
            using (DbDataReader reader = inner.ExecuteReader())
            {
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            return new SqlCeResultSet(rows, options);
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    /// <summary>
    /// The rows are read when the command runs; a Scrollable set can go back to its first row.
    /// </summary>
    public class SqlCeResultSet
    {
        private readonly List<object[]> rows;
        private readonly ResultSetOptions options;
        private int position = -1;

        internal SqlCeResultSet(List<object[]> rows, ResultSetOptions options)
        {
            this.rows = rows;
            this.options = options;
        }

        public bool Read()
        {
            if (position < rows.Count) position++;
            return position < rows.Count;
        }

        public bool ReadFirst()
        {
            if ((options & ResultSetOptions.Scrollable) == 0)
                throw new InvalidOperationException("The result set is not scrollable.");
            position = 0;
            return rows.Count > 0;
        }

        private object Current(int ordinal)
        {
            if (position < 0 || position >= rows.Count)
                throw new InvalidOperationException("No data exists for the row/column.");
            return rows[position][ordinal];
        }

        public int GetInt32(int ordinal)
        {
            return Convert.ToInt32(Current(ordinal));
        }

        public string GetString(int ordinal)
        {
            return (string)Current(ordinal);
        }

        /// <summary>
        /// This Close is empty, so rows stay readable after it; in SQL Server Compact a closed
        /// result set can no longer be read.
        /// </summary>
        public void Close()
        {
        }
    }
}
