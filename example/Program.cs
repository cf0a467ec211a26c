/*
 * Main runs one command chosen by the first argument, and all branches share a single Session.
 * "create" finds every class in the assembly of XpoSqlI that implements that interface, calls its
 * static SQL_Create and runs each returned statement through BD.SExNonQuery. The import, server
 * and changes commands print XPTerc's results, and the lookups print through Print. "faktura"
 * prints one table row per act, built from the DispAttribute-tagged properties of
 * CzynnoscWierszaFaktury.
 */
using AKT3.Classes.Extensions;
using AKT3.Classes.XPO;
using AKT3.Classes.XPO.Database;
using AKT3.DB;
using DevExpress.Xpo;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AKT3.Example
{
    /// <summary>
    /// The caller's part of the library: the connection comes from DB_CONNECTION, the command from the first
    /// argument: create, import FILE..., server, changes FILE, gminy [NAMES] [DAY], kod CODE [DAY], faktura.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Session session = new Session();
            // This local function is evaluated only when called. Without a third argument it gives
            // new DateTime(), which is 0001-01-01. The invariant culture makes "2019-06-01" read
            // the same under any locale.
            DateTime Day() => args.Length > 2 ? DateTime.Parse(args[2], CultureInfo.InvariantCulture) : new DateTime();
            // With no arguments FirstOrDefault gives null, which matches no case and reaches the
            // default throw.
            switch (args.FirstOrDefault())
            {
                case "create":
                    // Each matching class must declare a public static parameterless SQL_Create
                    // returning string[]. The statements use plain CREATE TABLE, so a second run
                    // throws on the first existing table, as the tests expect.
                    foreach (Type type in typeof(XpoSqlI).Assembly.GetTypes().Where(t => t.IsClass && typeof(XpoSqlI).IsAssignableFrom(t)))
                    {
                        foreach (string sql in (string[])type.GetMethod("SQL_Create").Invoke(null, null))
                        {
                            BD.SExNonQuery(sql);
                        }
                    }
                    break;
                case "import":
                    foreach (string file in args.Skip(1))
                    {
                        Console.WriteLine(file + ": " + XPTerc.Update(File.ReadAllText(file), session));
                    }
                    break;
                case "server":
                    Console.WriteLine(XPTerc.UpdateFromServer(session));
                    break;
                case "changes":
                    Console.WriteLine(XPTerc.Changes(File.ReadAllText(args[1]), session));
                    break;
                case "gminy":
                    // When NAMES is absent, an empty string is passed.
                    Print(XPTerc.GetActiveGminy(args.Length > 1 ? args[1] : "", Day()));
                    break;
                case "kod":
                    // The code argument is required; without it args[1] throws
                    // IndexOutOfRangeException.
                    Print(XPTerc.GetByKodLike(args[1], Day()));
                    break;
                case "faktura":
                    // The header and every row use this same array, so captions and values stay in
                    // matching order.
                    PropertyInfo[] columns = typeof(CzynnoscWierszaFaktury).GetProperties().Where(p => p.GetCustomAttribute<DispAttribute>() != null).ToArray();
                    Console.WriteLine(string.Join(" | ", columns.Select(p => p.GetCustomAttribute<DispAttribute>().Name)));
                    foreach (XPCzynnosc czynnosc in new XPCollection<XPCzynnosc>(session))
                    {
                        CzynnoscWierszaFaktury row = new CzynnoscWierszaFaktury(czynnosc);
                        Console.WriteLine(string.Join(" | ", columns.Select(p => p.GetValue(row))));
                    }
                    break;
                default:
                    throw new ArgumentException("Commands: create, import FILE..., server, changes FILE, gminy [NAMES] [DAY], kod CODE [DAY], faktura");
            }
        }

        static void Print(List<XPTerc> entries)
        {
            foreach (XPTerc terc in entries)
            {
                Console.WriteLine($"{terc} | {terc.Wojewodztwo()} | {terc.Powiat()} | {terc.NazwaIdx} | {terc.AktywneOd:yyyy-MM-dd} | {terc.AktywneDo:yyyy-MM-dd}");
            }
        }
    }
}
