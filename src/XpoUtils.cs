using DevExpress.Xpo;
using System;
using System.Linq;
using System.Reflection;

namespace AKT3.Classes.XPO
{
    /// <summary>
    /// Marks the persistent classes whose static SQL_Create() returns the statements that create their table.
    /// </summary>
    public interface XpoSqlI
    {
    }

    /// <summary>
    /// A class ("XPTerc") or a property ("XPTerc.StanNa") whose database name replaces {Name} in a template.
    /// </summary>
    public class ValName
    {
        public string Val;
        public string Name;

        public ValName(string val, string name)
        {
            Val = val;
            Name = name;
        }
    }

    public static class XpoUtils
    {
        /// <summary>
        /// Replaces each {name} in the template with the [Persistent] name of its class or property.
        /// Example: {terc} for XPTerc gives terc, {StanNa} for XPTerc.StanNa gives stan_na.
        /// </summary>
        public static string SQL(string template, ValName[] names)
        {
            foreach (ValName vn in names)
            {
                string[] parts = vn.Val.Split('.');
                MemberInfo member = typeof(XpoUtils).Assembly.GetTypes().Single(t => t.Name == parts[0]);
                if (parts.Length > 1)
                {
                    member = ((Type)member).GetProperty(parts[1]);
                }
                template = template.Replace("{" + vn.Name + "}", member.GetCustomAttribute<PersistentAttribute>()?.MapTo ?? member.Name);
            }
            return template;
        }

        public static class Criteria
        {
            /// <summary>
            /// Criteria for "active on that day", by day: the time of day is ignored.
            /// </summary>
            public static string NaDzien(string fromProp, string toProp, DateTime day)
            {
                string d = Convertions.DateRToM(day, Convertions.DateMode.yyyyMMdd);
                return $"[{fromProp}] <= #{d}# And [{toProp}] >= #{d}#";
            }
        }
    }
}
