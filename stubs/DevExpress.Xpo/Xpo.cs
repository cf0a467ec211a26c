// Stand-in for DevExpress.Xpo, which no registry here serves: a small working replacement holding only the
// members that this project calls. Persistent objects are rows of MariaDB tables, read and written through
// MySqlConnector with values as parameters, on the one connection setting: the environment variable
// DB_CONNECTION (a MySqlConnector connection string).
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using MySqlConnector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DevExpress.Xpo.DB
{
    public enum SortingDirection { Ascending, Descending }
}

namespace DevExpress.Data.Filtering
{
    /// <summary>Criteria text with "[Property]", "?" parameters and "#yyyy-MM-dd#" dates.</summary>
    public class CriteriaOperator
    {
        internal string Text;
        internal object[] Parameters;

        /// <summary>
        /// This stub stores the text and parameters unchecked. DevExpress parses them into an
        /// operator tree here and throws on bad syntax.
        /// </summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return new CriteriaOperator { Text = criteria, Parameters = parameters };
        }
    }
}

namespace DevExpress.Xpo
{
    /// <summary>Table name on a class, column name on a property.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class PersistentAttribute : Attribute
    {
        public PersistentAttribute(string mapTo) { MapTo = mapTo; }
        public string MapTo { get; }

        internal static string Name(MemberInfo member)
        {
            return member.GetCustomAttribute<PersistentAttribute>()?.MapTo ?? member.Name;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
        public KeyAttribute(bool autoGenerate) { AutoGenerate = autoGenerate; }
        public bool AutoGenerate { get; }
    }

    /// <summary>The schema comes from the classes' SQL_Create, so index and size only document it here.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IndexedAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SizeAttribute : Attribute
    {
        /// <summary>
        /// The size is ignored in this stub, whereas XPO uses it as the column length when it
        /// builds the schema.
        /// </summary>
        public SizeAttribute(int size) { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class NonPersistentAttribute : Attribute { }

    public class SortProperty
    {
        internal string PropertyName;
        internal SortingDirection Direction;

        public SortProperty(string propertyName, SortingDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }
    }

    public class Session
    {
        /// <summary>
        /// Each Session in this stub reads DB_CONNECTION when it is created. A DevExpress Session()
        /// uses the default data layer instead.
        /// </summary>
        readonly string connectionString = Environment.GetEnvironmentVariable("DB_CONNECTION");
        internal bool Loading;

        public int ExecuteNonQuery(string sql)
        {
            return Run(sql, new object[0], c => c.ExecuteNonQuery());
        }

        T Run<T>(string sql, IEnumerable<object> values, Func<MySqlCommand, T> work)
        {
            using (var connection = new MySqlConnection(connectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                int i = 0;
                foreach (object value in values)
                {
                    command.Parameters.AddWithValue("@p" + i++, value ?? DBNull.Value);
                }
                return work(command);
            }
        }

        static List<PropertyInfo> Columns(Type type)
        {
            return type.GetProperties().Where(p => p.CanWrite && p.DeclaringType != typeof(XPLiteObject)
                && p.GetCustomAttribute<NonPersistentAttribute>() == null).ToList();
        }

        static string Column(Type type, string property)
        {
            return "`" + PersistentAttribute.Name(type.GetProperty(property)) + "`";
        }

        /// <summary>Inserts a new object, reading an auto key back, or updates the stored row by its key.</summary>
        internal void Save(XPLiteObject o)
        {
            Type type = o.GetType();
            List<PropertyInfo> columns = Columns(type);
            PropertyInfo key = columns.Single(p => p.GetCustomAttribute<KeyAttribute>() != null);
            bool autoKey = key.GetCustomAttribute<KeyAttribute>().AutoGenerate;
            columns.RemoveAll(p => p == key && (o.Stored || autoKey));
            List<object> values = columns.Select(p => p.GetValue(o)).ToList();
            string table = "`" + PersistentAttribute.Name(type) + "`";
            string sql;
            if (o.Stored)
            {
                sql = $"UPDATE {table} SET {string.Join(", ", columns.Select((p, i) => $"{Column(type, p.Name)} = @p{i}"))} WHERE {Column(type, key.Name)} = @p{columns.Count}";
                values.Add(key.GetValue(o));
            }
            else
            {
                sql = $"INSERT INTO {table} ({string.Join(", ", columns.Select(p => Column(type, p.Name)))}) VALUES ({string.Join(", ", columns.Select((p, i) => "@p" + i))})";
            }
            long id = Run(sql, values, c => { c.ExecuteNonQuery(); return c.LastInsertedId; });
            if (!o.Stored && autoKey)
            {
                key.SetValue(o, Convert.ChangeType(id, key.PropertyType));
            }
            o.Stored = true;
        }

        /// <summary>Selects the rows of T that match the criteria, in the given order.</summary>
        internal List<T> Load<T>(CriteriaOperator criteria, SortProperty[] sorting) where T : XPLiteObject
        {
            Type type = typeof(T);
            var values = new List<object>();
            string sql = "SELECT * FROM `" + PersistentAttribute.Name(type) + "`";
            if (criteria != null)
            {
                int next = 0;
                // Only these tokens are translated. Any other part of the criteria language passes
                // into the SQL unchanged, whereas XPO understands the full language.
                sql += " WHERE " + Regex.Replace(criteria.Text, @"\[(\w+)\]|#([^#]+)#|\?|==|&&|\|\||\bLen\(", m =>
                {
                    if (m.Groups[1].Success) return Column(type, m.Groups[1].Value);
                    if (m.Value == "==") return "=";
                    if (m.Value == "&&") return "AND";
                    if (m.Value == "||") return "OR";
                    if (m.Value != "?" && !m.Groups[2].Success) return "CHAR_LENGTH(";
                    values.Add(m.Groups[2].Success ? DateTime.ParseExact(m.Groups[2].Value, "yyyy-MM-dd", CultureInfo.InvariantCulture) : criteria.Parameters[next++]);
                    return "@p" + (values.Count - 1);
                }, RegexOptions.IgnoreCase);
            }
            if (sorting?.Length > 0)
            {
                sql += " ORDER BY " + string.Join(", ", sorting.Select(s => Column(type, s.PropertyName) + (s.Direction == SortingDirection.Descending ? " DESC" : " ASC")));
            }
            List<PropertyInfo> columns = Columns(type);
            return Run(sql, values, c =>
            {
                var list = new List<T>();
                using (MySqlDataReader reader = c.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Loading = true;
                        var o = (T)Activator.CreateInstance(type, this);
                        Loading = false;
                        foreach (PropertyInfo p in columns)
                        {
                            object value = reader[PersistentAttribute.Name(p)];
                            p.SetValue(o, value is DBNull ? null : Convert.ChangeType(value, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType));
                        }
                        o.Stored = true;
                        list.Add(o);
                    }
                }
                return list;
            });
        }
    }

    public class XPLiteObject
    {
        internal bool Stored;

        public XPLiteObject(Session session)
        {
            Session = session;
            if (!session.Loading)
            {
                AfterConstruction();
            }
        }

        public Session Session { get; }

        public virtual void AfterConstruction() { }

        /// <summary>
        /// This stub always assigns and returns true. The XPO method returns whether the value
        /// changed and raises change notification.
        /// </summary>
        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            propertyValueHolder = newValue;
            return true;
        }

        public void Save()
        {
            Session.Save(this);
        }
    }

    /// <summary>The objects of T that match the criteria, read from the database when enumerated.</summary>
    public class XPCollection<T> : IEnumerable<T> where T : XPLiteObject
    {
        readonly Session session;
        readonly CriteriaOperator criteria;
        readonly SortProperty[] sorting;

        public XPCollection(Session session) : this(session, null) { }

        public XPCollection(Session session, CriteriaOperator criteria, params SortProperty[] sorting)
        {
            // No session is the default session on the connection setting.
            this.session = session ?? new Session();
            this.criteria = criteria;
            this.sorting = sorting;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return session.Load<T>(criteria, sorting).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
