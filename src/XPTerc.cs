/*
 * Maps the terc table of territorial codes through XPO and keeps every version of a code, each
 * with the date it stands as of (StanNa) and a validity window from AktywneOd to AktywneDo. Update
 * imports an XML catalog: one SQL statement first closes older open records, then each row either
 * reopens a matching closed record or is stored as a new one. Changes applies a correction list by
 * closing the old code's records and adding records for the new code. New records get
 * UpdateNazwaIdx, which queries this table for the records of the code's two- and four-character
 * prefixes, so those parents appear in the index text only if that query finds them. The static
 * Get methods wrap XPCollection queries on the given Session with descending sorts, and SQL_Create
 * and the SQL_UpdateTo methods return DDL scripts.
 */
using AKT3.Classes.Teryt.Import.Terc;
using AKT3.Classes.Xml;
using AKT3.DB;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AKT3.Classes.Properties;
using AKT3.Classes.XPO.Database;
using System.Windows.Forms;

namespace AKT3.Classes.XPO.Database
{
    /// <summary>
    /// Rows are never deleted by this class: a code that changes gets its AktywneDo set to a past
    /// date, and the new state is a separate row, so several rows can share one Kod.
    /// </summary>
    [Persistent("terc")]
    public class XPTerc : XPLiteObject, XpoSqlI
    {
        private long fOid;
        [Key(true), Persistent("id_terc")]
        public long Oid { get { return fOid; } set { SetPropertyValue<long>("Oid", ref fOid, value); } }

        /// <summary>
        /// Kod is built by appending the WOJ, POW, GMI and RODZ parts in the order they come in the
        /// XML, so its prefixes of two and four characters name the parent records used by
        /// Wojewodztwo and Powiat.
        /// </summary>
        private string fKod;
        [Indexed(Name = "kod_idx"), Persistent("kod"), Size(7)]
        public string Kod { get { return fKod; } set { SetPropertyValue("Kod", ref fKod, value); } }

        private string fNazwa;
        [Indexed(Name = "nazwa_idx"), Persistent("nazwa")]
        public string Nazwa { get { return fNazwa; } set { SetPropertyValue("Nazwa", ref fNazwa, value); } }

        private string fNazwaDod;
        [Persistent("nazwa_dod")]
        public string NazwaDod { get { return fNazwaDod; } set { SetPropertyValue("NazwaDod", ref fNazwaDod, value); } }


        private DateTime fStanNa;
        [Persistent("stan_na")]
        public DateTime StanNa { get { return fStanNa; } set { SetPropertyValue<DateTime>("StanNa", ref fStanNa, value); } }

        private DateTime fAktywneOd;
        [Persistent("aktywne_od")]
        public DateTime AktywneOd { get { return fAktywneOd; } set { SetPropertyValue<DateTime>("AktywneOd", ref fAktywneOd, value); } }

        private DateTime fAktywneDo;
        [Persistent("aktywne_do")]
        public DateTime AktywneDo { get { return fAktywneDo; } set { SetPropertyValue<DateTime>("AktywneDo", ref fAktywneDo, value); } }

        /// <summary>
        /// NazwaIdx joins code, parent names and names into one indexed string for text search;
        /// UpdateNazwaIdx builds it.
        /// </summary>
        private string fNazwaIdx;
        [Indexed(Name = "nazwaidx"), Persistent("nazwaidx"), Size(255)]
        public string NazwaIdx { get { return fNazwaIdx; } set { SetPropertyValue("NazwaIdx", ref fNazwaIdx, value); } }

        public XPTerc(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// AktywneOd and AktywneDo both start at Vars.GetMaxDateTime(), the same value Update and
        /// Changes use for an open-ended AktywneDo, and StanNa starts at a fixed date.
        /// </summary>
        public void InitDefault()
        {
            Kod = "";
            Nazwa = "";
            NazwaDod = "";
            NazwaIdx = "";
            StanNa = new DateTime(2015, 1, 1);
            AktywneOd = Vars.GetMaxDateTime();
            AktywneDo = Vars.GetMaxDateTime();
        }

        public override string ToString()
        {
            return NazwaId;
        }

        /// <summary>
        /// The name comes from the record whose Kod is the first two characters of this Kod,
        /// queried through the NaDzien criterion on AktywneOd and AktywneDo for this record's
        /// StanNa. The query sorts by StanNa, Nazwa and Oid, all descending, so the first match
        /// wins. For Kod "1234567" the lookup key is "12". A Kod shorter than two characters gives
        /// an empty string, and a null Kod throws.
        /// </summary>
        public virtual string Wojewodztwo()
        {
            string wojewodztwo = "";
            if (this.Kod.Length> 1)
            {
                List<XPTerc> wojewodztwa = GetByKod(Kod.Substring(0, 2), StanNa, this.Session);
                if (wojewodztwa?.Count > 0)
                {
                    wojewodztwo = wojewodztwa[0].Nazwa;
                }
            }
            return wojewodztwo;
        }
        /// <summary>
        /// Works like Wojewodztwo with a four-character prefix, so Kod "1234567" looks up "1234". A
        /// Kod of four characters or fewer gives an empty string.
        /// </summary>
        public virtual string Powiat()
        {
            string powiat = "";
            if (Kod.Length > 3)
            {
                List<XPTerc> powiaty = GetByKod(Kod.Substring(0, 4), StanNa, this.Session);
                if (powiaty?.Count > 0)
                {
                    powiat = powiaty[0].Nazwa;
                }
            }
            return powiat;
        }
        /// <summary>
        /// Each non-empty part is appended after a single space. Example: Kod "1234567",
        /// voivodeship W, district P, Nazwa N and NazwaDod D give "1234567 W P N D". With an empty
        /// Kod, NazwaIdx is not reset first, so the parts are appended to whatever value it already
        /// holds.
        /// </summary>
        public virtual void UpdateNazwaIdx()
        {
            if (Kod.Length > 0)
            {
                NazwaIdx = Kod;
            }

            string wojewodztwo = Wojewodztwo();
            if (wojewodztwo.Length > 0)
            {
                NazwaIdx += " " + wojewodztwo;
            }
            string powiat = Powiat();
            if (powiat.Length > 0)
            {
                NazwaIdx += " " + powiat;
            }
            string nazwa = Nazwa;
            if (nazwa.Length > 0)
            {
                NazwaIdx += " " + nazwa;
            }
            string nazwaDod = NazwaDod;
            if (nazwaDod.Length > 0)
            {
                NazwaIdx += " " + nazwaDod;
            }

        }

        /// <summary>
        /// Returns every stored version of every code with no filter and no set order.
        /// </summary>
        public static List<XPTerc> GetAll(Session s)
        {
            return new XPCollection<XPTerc>(s).ToList<XPTerc>();
        }
        /// <summary>
        /// Filters through the NaDzien criterion on AktywneOd and AktywneDo for the given date,
        /// then sorts by Nazwa, Oid and AktywneOd, all descending.
        /// </summary>
        public static List<XPTerc> GetActive(DateTime aktywnoscNa, Session s)
        {
            return new XPCollection<XPTerc>(s, CriteriaOperator.Parse(XpoUtils.Criteria.NaDzien("AktywneOd", "AktywneDo", aktywnoscNa)), new SortProperty("Nazwa", SortingDirection.Descending), new SortProperty("Oid", SortingDirection.Descending), new SortProperty("AktywneOd", SortingDirection.Descending)).ToList<XPTerc>();
        }
        public static List<XPTerc> GetActiveGminy(string names = "", DateTime aktywnoscNa = new DateTime(), Session s = null)
        {
            // The default parameter value new DateTime() stands for "no date given" and is
            // replaced by the current time.
            if (aktywnoscNa == new DateTime()) { aktywnoscNa = DateTime.Now; }

            // Names may be separated by commas, spaces or semicolons, also several in a row. Each
            // token adds three LIKE parameters, one each for Kod, Nazwa and NazwaDod. Empty tokens
            // are dropped, so an empty input adds no name condition at all.
            string[] tokens = names.Trim().Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
            string likes = "";
            List<object> likeParams = new List<object>();
            foreach(string n  in tokens)
            {
                likes += "Or [Kod] like ? ";
                likes += "Or [Nazwa] like ? ";
                likes += "Or [NazwaDod] like ? ";
                likeParams.Add("%" + n + "%");
                likeParams.Add("%" + n + "%");
                likeParams.Add("%" + n + "%");
            }
            // Trimming the characters 'O', 'r' and ' ' strips the "Or " from the front of the
            // first clause and stops at its '['. The group is then bracketed and joined with " &&
            // " so it binds as one condition.
            if (likes.Length > 0)
            {
                likes = likes.Trim("Or ".ToCharArray());
                likes = " (" + likes + ") && ";
            }
            
            // Len([Kod]) > 6 keeps only codes longer than six characters, which with Size(7) means
            // full seven-character codes.
            return new XPCollection<XPTerc>(s, CriteriaOperator.Parse(
                XpoUtils.Criteria.NaDzien("AktywneOd", "AktywneDo", aktywnoscNa) 
                + " && " + likes + " Len([Kod]) > 6", 
                likeParams.ToArray()
                ),
                new SortProperty("Nazwa", SortingDirection.Descending),
                new SortProperty("Oid", SortingDirection.Descending),
                new SortProperty("AktywneOd", SortingDirection.Descending)).ToList<XPTerc>();
        }
        /// <summary>
        /// Returns true on every path, including empty text, so the result does not tell whether
        /// anything was imported; malformed XML or a bad STAN_NA value throws instead.
        /// </summary>
        public static bool Update(string text, Session s)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                DateTime dtStanNa = new DateTime();

                XDocument xml = XDocument.Load(new StringReader(text));
                XElement catalog = xml.Root.Element("catalog");
                // With a dated catalog the catalog date D closes, at D minus one day, every record
                // whose StanNa is before D and whose AktywneDo is after D. Records still listed in
                // the catalog are then reopened below. Without a date attribute nothing is closed.
                if (catalog != null && catalog.HasElements && catalog.Attribute("date") != null)
                {
                    XAttribute xattr = catalog.Attribute("date");
                    if (xattr != null && DateTime.TryParse(xattr.Value, out dtStanNa))
                    {
                        AKT3.DB.BD.SExNonQuery(XpoUtils.SQL($"UPDATE {{terc}} SET {{AktywneDo}} = '{Convertions.DateRToM(dtStanNa.AddDays(-1), Convertions.DateMode.yyyyMMdd)}' WHERE {{StanNa}} < '{Convertions.DateRToM(dtStanNa, Convertions.DateMode.yyyyMMdd)}' AND {{AktywneDo}} > '{Convertions.DateRToM(dtStanNa, Convertions.DateMode.yyyyMMdd)}'", new ValName[]{
                            new("XPTerc", "terc"),
                            new("XPTerc.StanNa", "StanNa"),
                            new("XPTerc.AktywneDo", "AktywneDo"),
                        }
                        ));
                    }
                }
                // Each row creates a fresh XPTerc in the session, and it is saved only if no
                // stored record already covers it.
                foreach (XElement row in xml.Descendants("row"))
                {
                    XPTerc terc = new(s);
                    // Two row layouts are read. Either col elements carry the field name in their
                    // first attribute, with NAZDOD for the extra name, or child elements are
                    // themselves named after the field, with NAZWA_DOD.
                    if (row.Descendants("col").Count() > 0)
                    {
                        foreach (XElement col in row.Descendants("col"))
                        {
                            if (col.HasAttributes)
                            {

                                switch (col.FirstAttribute.Value)
                                {
                                    case "WOJ":
                                    case "POW":
                                    case "GMI":
                                    case "RODZ":
                                        terc.Kod += col.Value;
                                        break;
                                    case "NAZWA":
                                        terc.Nazwa = col.Value;
                                        break;
                                    case "NAZDOD":
                                        terc.NazwaDod = col.Value;
                                        break;
                                    case "STAN_NA":
                                        terc.StanNa = Convert.ToDateTime(col.Value);
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (XElement col in row.Descendants())
                        {
                            switch (col.Name.LocalName)
                            {
                                case "WOJ":
                                case "POW":
                                case "GMI":
                                case "RODZ":
                                    terc.Kod += col.Value;
                                    break;
                                case "NAZWA":
                                    terc.Nazwa = col.Value;
                                    break;
                                case "NAZWA_DOD":
                                    terc.NazwaDod = col.Value;
                                    break;
                                case "STAN_NA":
                                    terc.StanNa = Convert.ToDateTime(col.Value);
                                    break;
                            }
                        }
                    }

                    if (terc.Kod.Length > 0)
                    {
                        bool found = false;
                        // All versions of the code are fetched, with no date filter, so both
                        // closed and open records are compared.
                        List<XPTerc> tercs = XPTerc.GetByKod(terc.Kod, s);
                        if (tercs != null && tercs.Count > 0)
                        {
                            List<XPTerc> existing;
                            // A closed record with the same Kod, Nazwa and NazwaDod whose
                            // AktywneDo lies before the row's StanNa is reopened: its StanNa moves
                            // forward and AktywneDo becomes open-ended again, keeping its original
                            // Oid and AktywneOd.
                            existing = tercs.FindAll(x => terc.Kod == x.Kod && terc.Nazwa == x.Nazwa && terc.NazwaDod == x.NazwaDod && terc.StanNa > x.AktywneDo);
                            foreach (XPTerc ex in existing)
                            {
                                ex.StanNa = terc.StanNa;
                                ex.AktywneDo = Vars.GetMaxDateTime();
                                ex.Save();
                                found = true;
                            }
                            if (!found && (existing == null || existing.Count == 0))
                            {
                                // If nothing can be reopened, the row is skipped when some record
                                // already has a StanNa on or after the row's StanNa and is still
                                // active on that date. Otherwise it is stored as a new record
                                // starting on its own StanNa.
                                existing = tercs.FindAll(x => terc.StanNa <= x.StanNa && x.AktywneDo >= terc.StanNa);
                                if (existing == null || existing.Count == 0)
                                {
                                    terc.AktywneOd = terc.StanNa;
                                    terc.AktywneDo = Vars.GetMaxDateTime();
                                    terc.UpdateNazwaIdx();
                                    terc.Save();
                                }
                            }
                        }
                        else
                        {
                            terc.AktywneOd = terc.StanNa;
                            terc.AktywneDo = Vars.GetMaxDateTime();
                            terc.UpdateNazwaIdx();
                            terc.Save();
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false for empty text or when deserialization yields no items; otherwise it
        /// returns true after processing all items.
        /// </summary>
        public static bool Changes(string text, Session s)
        {
            if(string.IsNullOrWhiteSpace(text)) return false;
            TercZmianyXml zmiany = XmlUtils.Deserialize<TercZmianyXml>(text);
            if (zmiany == null || !(zmiany.Items?.Length > 0)) return false;
            foreach (zmianyZmiana item in zmiany.Items)
            {
                // Codes are built by joining the four parts and removing spaces, so missing parts
                // (null) simply shorten the code.
                string kodPrzed = (item.WojPrzed + item.PowPrzed + item.GmiPrzed + item.RodzPrzed).Replace(" ", "").Trim("\r\n\t ".ToArray());
                string kodPo = (item.WojPo + item.PowPo + item.GmiPo + item.RodzPo).Replace(" ", "").Trim("\r\n\t ".ToArray());
                // Type M closes the old code and adds the new one, U only closes and D only adds.
                // Closing needs a StanPrzed of exactly ten characters and sets AktywneDo to the
                // day before it on every version of kodPrzed, including versions already closed
                // earlier.
                if (item.TypKorekty == "M" || item.TypKorekty == "U")
                {
                    List<XPTerc> tercs = XPTerc.GetByKod(kodPrzed, s);
                    if (tercs?.Count > 0 && item != null && item.StanPrzed?.Length == 10)
                    {
                        foreach (XPTerc terc in tercs)
                        {
                            terc.AktywneDo = DateTime.Parse(item.StanPrzed).AddDays(-1);
                            terc.UpdateNazwaIdx();
                            terc.Save();
                        }
                    }
                }

                if (item.TypKorekty == "M" || item.TypKorekty == "D")
                {
                    // The new entry stands as of StanPo, where its voivodeship and district are looked
                    // up, and starts the day after StanPo. Example: StanPo 2020-01-01 gives
                    // AktywneOd 2020-01-02. DateTime.Parse throws if StanPo is missing or not a
                    // date.
                    XPTerc nowy = new XPTerc(s) { StanNa = DateTime.Parse(item.StanPo), AktywneOd = DateTime.Parse(item.StanPo).AddDays(1), AktywneDo = Vars.GetMaxDateTime(), Kod = kodPo, Nazwa = item.NazwaPo, NazwaDod = item.NazwaDodatkowaPo };
                    nowy.UpdateNazwaIdx();
                    nowy.Save();
                }

            }
            return true;
        }

        /// <summary>
        /// The three bundled catalog texts are applied one after another in the order listed; each
        /// Update with a dated catalog closes records older than its date before adding its own
        /// rows.
        /// </summary>
        public static bool UpdateFromServer(Session s)
        {
            Update(Resources.TERC_01012016, s);
            Update(Resources.TERC_01012019, s);
            Update(Resources.TERC_15122022, s);
            return true;
        }
        /// <summary>
        /// Exact match on Kod across all versions, newest StanNa first.
        /// </summary>
        public static List<XPTerc> GetByKod(string kod, Session s)
        {
            return new XPCollection<XPTerc>(s, CriteriaOperator.Parse("[Kod] == ?", kod), new SortProperty("StanNa", SortingDirection.Descending), new SortProperty("Nazwa", SortingDirection.Descending), new SortProperty("Oid", SortingDirection.Descending)).ToList<XPTerc>();
        }
        /// <summary>
        /// Same exact Kod match, limited by the NaDzien criterion to the given date.
        /// </summary>
        public static List<XPTerc> GetByKod(string kod, DateTime naDzien, Session s)
        {
            return new XPCollection<XPTerc>(s, CriteriaOperator.Parse(XpoUtils.Criteria.NaDzien("AktywneOd", "AktywneDo", naDzien) + " && [Kod] == ?", kod), new SortProperty("StanNa", SortingDirection.Descending), new SortProperty("Nazwa", SortingDirection.Descending), new SortProperty("Oid", SortingDirection.Descending)).ToList<XPTerc>();
        }
        /// <summary>
        /// Substring match: the code is wrapped in % on both sides, so "12" matches any Kod
        /// containing "12", not only those starting with it.
        /// </summary>
        public static List<XPTerc> GetByKodLike(string kod, Session s)
        {
            return new XPCollection<XPTerc>(s, CriteriaOperator.Parse("[Kod] Like ?", "%" + kod + "%"), new SortProperty("StanNa", SortingDirection.Descending), new SortProperty("Nazwa", SortingDirection.Descending), new SortProperty("Oid", SortingDirection.Descending)).ToList<XPTerc>();
        }
        /// <summary>
        /// An omitted date becomes the current time, as in GetActiveGminy.
        /// </summary>
        public static List<XPTerc> GetByKodLike(string kod, DateTime naDzien = new DateTime(), Session s = null)
        {
            if (naDzien == new DateTime()) { naDzien = DateTime.Now; }
            return new XPCollection<XPTerc>(s, CriteriaOperator.Parse(XpoUtils.Criteria.NaDzien("AktywneOd", "AktywneDo", naDzien) + " And [Kod] Like ?", "%" + kod + "%"), new SortProperty("StanNa", SortingDirection.Descending), new SortProperty("Nazwa", SortingDirection.Descending), new SortProperty("Oid", SortingDirection.Descending)).ToList<XPTerc>();
        }
        // Calculated properties
        [NonPersistent]
        public string NazwaId
        {
            get
            {
                // Produces "Kod Nazwa" and, when NazwaDod is set, appends it in parentheses with
                // no space before them, e.g. "1234567 N(D)".
                return  $"{Kod} {Nazwa}{(string.IsNullOrEmpty(NazwaDod) ? "" : "(" + NazwaDod + ")")}";
            }
        }
        // Static SQL_Create i inne metody do wpływania na proces wdrażania zmian w bazie danych
        public static string[] SQL_Create()
        {
            // The current create script is the 3_0_0 one.
            return SQL_Create_3_0_0();
        }
        public static string[] SQL_Create_3_0_0()
        {
            // Column names, sizes and index names match the Persistent, Size and Indexed
            // attributes on the properties, and each date column defaults to Vars.MaxDate.
            return new string[]{"CREATE TABLE `terc` (`id_terc` bigint(20) NOT NULL AUTO_INCREMENT,`kod` varchar(7) NOT NULL DEFAULT '',`nazwa` varchar(100) NOT NULL DEFAULT '',`nazwa_dod` varchar(100) NOT NULL DEFAULT '',`stan_na` date NOT NULL DEFAULT '" + Vars.MaxDate + "',`aktywne_od` date NOT NULL DEFAULT '" + Vars.MaxDate + "',`aktywne_do` date NOT NULL DEFAULT '" + Vars.MaxDate + "',`nazwaidx` varchar(255) NOT NULL DEFAULT '',PRIMARY KEY (`id_terc`),KEY `nazwa_idx` (`nazwa`),KEY `nazwaidx` (`nazwaidx`),KEY `kod_idx` (`kod`)) ENGINE=MyISAM DEFAULT CHARSET=utf8 COMMENT='Kody terytorialne TERYT';"};
        }
        public static string[] SQL_UpdateTo_4_1_10()
        {
            return new string[]{""};
        }

        public static string[] SQL_UpdateTo_2_7_21()
        {
            return new string[]{"ALTER IGNORE TABLE kurs_euro ADD COLUMN usd DOUBLE AFTER wartosc"};
        }
    }
}
