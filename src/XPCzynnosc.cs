using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace AKT3.Classes.XPO.Database
{
    /// <summary>
    /// A notarial act with its repertory number and its own stored sums.
    /// </summary>
    [Persistent("czynnosc")]
    public class XPCzynnosc : XPLiteObject, XpoSqlI
    {
        private long fOid;
        /// <summary>
        /// The database generates the key; a new object keeps Oid 0 until it is saved.
        /// </summary>
        [Key(true), Persistent("id_czynnosc")]
        public long Oid { get { return fOid; } set { SetPropertyValue<long>("Oid", ref fOid, value); } }

        private string fNumer_repertorium;
        /// <summary>
        /// The size matches the varchar(50) column of SQL_Create.
        /// </summary>
        [Persistent("numer_repertorium"), Size(50)]
        public string Numer_repertorium { get { return fNumer_repertorium; } set { SetPropertyValue("Numer_repertorium", ref fNumer_repertorium, value); } }

        private decimal fOplatySumNotNetto;
        [Persistent("oplaty_sum_not_netto")]
        public decimal OplatySumNotNetto { get { return fOplatySumNotNetto; } set { SetPropertyValue<decimal>("OplatySumNotNetto", ref fOplatySumNotNetto, value); } }

        private decimal fOplatySumNotVat;
        [Persistent("oplaty_sum_not_vat")]
        public decimal OplatySumNotVat { get { return fOplatySumNotVat; } set { SetPropertyValue<decimal>("OplatySumNotVat", ref fOplatySumNotVat, value); } }

        private decimal fOplatySumNot;
        [Persistent("oplaty_sum_not")]
        public decimal OplatySumNot { get { return fOplatySumNot; } set { SetPropertyValue<decimal>("OplatySumNot", ref fOplatySumNot, value); } }

        private decimal fOplatySumOther;
        [Persistent("oplaty_sum_other")]
        public decimal OplatySumOther { get { return fOplatySumOther; } set { SetPropertyValue<decimal>("OplatySumOther", ref fOplatySumOther, value); } }

        public XPCzynnosc(Session session) : base(session)
        {
        }

        /// <summary>
        /// The fees of this act, read from the database on each get.
        /// </summary>
        [NonPersistent]
        public XPCollection<XPOplata> Oplaty
        {
            get
            {
                // Oid is captured at the moment of the read, so an unsaved act (Oid 0) gives a
                // collection for id 0. Read Oplaty again after saving. The query runs only when
                // the collection is enumerated.
                return new XPCollection<XPOplata>(Session, CriteriaOperator.Parse("[Id_czynnosci] == ?", Oid));
            }
        }

        public static string[] SQL_Create()
        {
            // Every sum is NOT NULL DEFAULT 0 and the number defaults to '', so a row inserted
            // without those columns reads back as zeros and an empty number. decimal(12,2) keeps
            // two decimals and ten integer digits.
            return new string[]{"CREATE TABLE `czynnosc` (`id_czynnosc` bigint(20) NOT NULL AUTO_INCREMENT,`numer_repertorium` varchar(50) NOT NULL DEFAULT '',`oplaty_sum_not_netto` decimal(12,2) NOT NULL DEFAULT 0,`oplaty_sum_not_vat` decimal(12,2) NOT NULL DEFAULT 0,`oplaty_sum_not` decimal(12,2) NOT NULL DEFAULT 0,`oplaty_sum_other` decimal(12,2) NOT NULL DEFAULT 0,PRIMARY KEY (`id_czynnosc`)) DEFAULT CHARSET=utf8 COMMENT='Czynności';"};
        }
    }
}
