/*
 * Wraps one XPCzynnosc record as a read-only row of invoice amounts, each property carrying a Disp
 * label and description. The constructor stores the record and every getter reads it again on each
 * access, so nothing is cached and changes to the record or its fees show up on the next read.
 * When the record is null, the text column returns "<brak>" and every amount returns zero. Three
 * amounts and the "Pozostałe" column pass through the record's own OplatySum totals, while the
 * seven tax and fee columns are summed here over Czynnosc.Oplaty.
 */
using AKT3.Classes.Extensions;
using System;

namespace AKT3.Classes.XPO.Database
{
    /// <summary>
    /// NonPersistent tells XPO not to map this class to a database table, so these rows exist only
    /// in memory.
    /// </summary>
    [DevExpress.Xpo.NonPersistent]
    public class CzynnoscWierszaFaktury
    {
        #region Pola i stałe
        /// <summary>
        /// A public field, so callers may replace or null it after construction, and every getter
        /// copes with null.
        /// </summary>
        public XPCzynnosc Czynnosc;
        #endregion
        #region Kontruktory
        /// <summary>
        /// Null is accepted here and is handled by the getters rather than rejected.
        /// </summary>
        public CzynnoscWierszaFaktury(XPCzynnosc c)
        {
            this.Czynnosc = c;
        }
        #endregion

        [Disp(Name = "Nr. Rep.", Description = "")]
        public string NumerRepertorium
        {
            get
            {
                // With no record the row still shows a readable placeholder instead of an empty
                // cell.
                if(Czynnosc != null)
                {
                    return Czynnosc.Numer_repertorium;
                }
                return "<brak>";
            }
        }

        [Disp(Name = "Netto", Description = "")]
        public decimal NotarialnaNetto
        {
            get
            {
                // The net, VAT and gross columns take the record's totals as they are and do no
                // arithmetic here.
                if(Czynnosc!=null)
                {
                    return Czynnosc.OplatySumNotNetto;
                }
                return decimal.Zero;
            }
        }
        [Disp(Name = "Vat", Description = "")]
        public decimal NotarialnaVat
        {
            get
            {
                if (Czynnosc != null)
                {
                    return Czynnosc.OplatySumNotVat;
                }
                return decimal.Zero;
            }
        }
        [Disp(Name = "Brutto", Description = "")]
        public decimal Notarialna
        {
            get
            {
                if(Czynnosc!=null)
                {
                    return Czynnosc.OplatySumNot;
                }
                return decimal.Zero;
            }
        }
        [Disp(Name = "Pozostałe", Description = "Pozostałe opłaty pobrane")]
        public decimal Other
        {
            get
            {
                if (Czynnosc != null)
                {
                    return Czynnosc.OplatySumOther;
                }
                return decimal.Zero;
            }
        }

        [Disp(Name = "Spadki i darowizny", Description = "")]
        public decimal Sd
        {
            get
            {
                // new decimal() is zero, so an empty Oplaty list or a null record both give 0.
                decimal sum = new decimal();
                if (Czynnosc != null)
                {
                    // Each fee's inheritance and gift tax goes through Convert.ToDecimal and is
                    // added, for example fees of 10.50 and 4.50 give 15.00.
                    foreach(XPOplata o in Czynnosc.Oplaty)
                    {
                        sum += Convert.ToDecimal(o.Podatek_od_spadkow_i_darowizn);
                    }
                }
                return sum;
            }
        }
        [Disp(Name = "PCC", Description = "")]
        public decimal Pcc
        {
            get
            {
                // Same pattern as Sd, with the civil-law transactions tax summed over every fee of
                // the record.
                decimal sum = new decimal();
                if (Czynnosc != null)
                {
                    foreach (XPOplata o in Czynnosc.Oplaty)
                    {
                        sum += Convert.ToDecimal(o.Podatek_od_czynnosci_cywilnoprawnych);
                    }
                }
                return sum;
            }
        }
        [Disp(Name = "Sądowa", Description = "")]
        public decimal Sadowa
        {
            get
            {
                // Court fees are totalled the same way, so two fees of 100 and 0 give 100.
                decimal sum = new decimal();
                if (Czynnosc != null)
                {
                    foreach (XPOplata o in Czynnosc.Oplaty)
                    {
                        sum += Convert.ToDecimal(o.Oplata_sadowa);
                    }
                }
                return sum;
            }
        }
        [Disp(Name = "Za wpis RS", Description = "")]
        public decimal Rs
        {
            get
            {
                // Starts at zero and adds each fee's RS entry charge.
                decimal sum = new decimal();
                if (Czynnosc != null)
                {
                    foreach (XPOplata o in Czynnosc.Oplaty)
                    {
                        sum += Convert.ToDecimal(o.Oplata_za_wpis_rs);
                    }
                }
                return sum;
            }
        }
        [Disp(Name = "Za wpis CREWAN", Description = "")]
        public decimal Crewan
        {
            get
            {
                // Starts at zero and adds each fee's CREWAN entry charge.
                decimal sum = new decimal();
                if (Czynnosc != null)
                {
                    foreach (XPOplata o in Czynnosc.Oplaty)
                    {
                        sum += Convert.ToDecimal(o.Oplata_za_wpis_crewan);
                    }
                }
                return sum;
            }
        }
        [Disp(Name = "Za druk księgi wieczystej", Description = "")]
        public decimal KsiegaWieczysta
        {
            get
            {
                // Totals each fee's charge for printing the land register.
                decimal sum = new decimal();
                if (Czynnosc != null)
                {
                    foreach (XPOplata o in Czynnosc.Oplaty)
                    {
                        sum += Convert.ToDecimal(o.Oplata_za_druk_ksiegi_wieczystej);
                    }
                }
                return sum;
            }
        }
        [Disp(Name = "Skarbowa", Description = "")]
        public decimal Skarbowa
        {
            get
            {
                // Stamp duty follows the same loop, so a record with no fees returns zero here as
                // well.
                decimal sum = new decimal();
                if (Czynnosc != null)
                {
                    foreach (XPOplata o in Czynnosc.Oplaty)
                    {
                        sum += Convert.ToDecimal(o.Oplata_skarbowa);
                    }
                }
                return sum;
            }
        }
    }
}
