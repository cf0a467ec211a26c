/*
 * Maps a row of the oplata table: one fee record of an act, linked by Id_czynnosci to
 * XPCzynnosc.Oid. There is no foreign key, only the id_czynnosc_idx index, so a fee may name an
 * act that does not exist, as one test does. Each of the seven amounts is a nullable decimal. A
 * fee type that was not charged is stored as NULL rather than 0, and readers must treat null as
 * absent. XPCzynnosc.Oplaty selects these rows.
 */
using DevExpress.Xpo;

namespace AKT3.Classes.XPO.Database
{
    /// <summary>
    /// A fee of an act; each amount may be null.
    /// </summary>
    [Persistent("oplata")]
    public class XPOplata : XPLiteObject, XpoSqlI
    {
        private long fOid;
        /// <summary>
        /// Generated by the database on insert, like the act's key.
        /// </summary>
        [Key(true), Persistent("id_oplata")]
        public long Oid { get { return fOid; } set { SetPropertyValue<long>("Oid", ref fOid, value); } }

        private long fId_czynnosci;
        /// <summary>
        /// The property name differs from the column id_czynnosc. Criteria such as "[Id_czynnosci]
        /// == ?" use the property name, which the Persistent attribute maps to the column. The
        /// index name matches the KEY in SQL_Create.
        /// </summary>
        [Indexed(Name = "id_czynnosc_idx"), Persistent("id_czynnosc")]
        public long Id_czynnosci { get { return fId_czynnosci; } set { SetPropertyValue<long>("Id_czynnosci", ref fId_czynnosci, value); } }

        /// <summary>
        /// Null means no such fee. Sums over several fees must skip nulls rather than fail on them.
        /// </summary>
        private decimal? fPodatek_od_spadkow_i_darowizn;
        [Persistent("podatek_od_spadkow_i_darowizn")]
        public decimal? Podatek_od_spadkow_i_darowizn { get { return fPodatek_od_spadkow_i_darowizn; } set { SetPropertyValue("Podatek_od_spadkow_i_darowizn", ref fPodatek_od_spadkow_i_darowizn, value); } }

        private decimal? fPodatek_od_czynnosci_cywilnoprawnych;
        [Persistent("podatek_od_czynnosci_cywilnoprawnych")]
        public decimal? Podatek_od_czynnosci_cywilnoprawnych { get { return fPodatek_od_czynnosci_cywilnoprawnych; } set { SetPropertyValue("Podatek_od_czynnosci_cywilnoprawnych", ref fPodatek_od_czynnosci_cywilnoprawnych, value); } }

        private decimal? fOplata_sadowa;
        [Persistent("oplata_sadowa")]
        public decimal? Oplata_sadowa { get { return fOplata_sadowa; } set { SetPropertyValue("Oplata_sadowa", ref fOplata_sadowa, value); } }

        private decimal? fOplata_za_wpis_rs;
        [Persistent("oplata_za_wpis_rs")]
        public decimal? Oplata_za_wpis_rs { get { return fOplata_za_wpis_rs; } set { SetPropertyValue("Oplata_za_wpis_rs", ref fOplata_za_wpis_rs, value); } }

        private decimal? fOplata_za_wpis_crewan;
        [Persistent("oplata_za_wpis_crewan")]
        public decimal? Oplata_za_wpis_crewan { get { return fOplata_za_wpis_crewan; } set { SetPropertyValue("Oplata_za_wpis_crewan", ref fOplata_za_wpis_crewan, value); } }

        private decimal? fOplata_za_druk_ksiegi_wieczystej;
        [Persistent("oplata_za_druk_ksiegi_wieczystej")]
        public decimal? Oplata_za_druk_ksiegi_wieczystej { get { return fOplata_za_druk_ksiegi_wieczystej; } set { SetPropertyValue("Oplata_za_druk_ksiegi_wieczystej", ref fOplata_za_druk_ksiegi_wieczystej, value); } }

        private decimal? fOplata_skarbowa;
        [Persistent("oplata_skarbowa")]
        public decimal? Oplata_skarbowa { get { return fOplata_skarbowa; } set { SetPropertyValue("Oplata_skarbowa", ref fOplata_skarbowa, value); } }

        /// <summary>
        /// Objects read from the database are created through this constructor too.
        /// </summary>
        public XPOplata(Session session) : base(session)
        {
        }

        public static string[] SQL_Create()
        {
            // The amounts are NULL with no default, so an amount left unset stays NULL in the row.
            // id_czynnosc is NOT NULL without a default, so every insert must supply it.
            return new string[]{"CREATE TABLE `oplata` (`id_oplata` bigint(20) NOT NULL AUTO_INCREMENT,`id_czynnosc` bigint(20) NOT NULL,`podatek_od_spadkow_i_darowizn` decimal(12,2) NULL,`podatek_od_czynnosci_cywilnoprawnych` decimal(12,2) NULL,`oplata_sadowa` decimal(12,2) NULL,`oplata_za_wpis_rs` decimal(12,2) NULL,`oplata_za_wpis_crewan` decimal(12,2) NULL,`oplata_za_druk_ksiegi_wieczystej` decimal(12,2) NULL,`oplata_skarbowa` decimal(12,2) NULL,PRIMARY KEY (`id_oplata`),KEY `id_czynnosc_idx` (`id_czynnosc`)) DEFAULT CHARSET=utf8 COMMENT='Opłaty czynności';"};
        }
    }
}
