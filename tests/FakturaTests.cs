/*
 * Each test starts on a freshly created database of its own from DatabaseTest. The first test
 * saves an act with its sums and three fees, two linked to the act and one to another id. It then
 * checks that the invoice row copies the act's sums and adds up only the act's fees. The second
 * checks the row built from no act.
 */
using AKT3.Classes.XPO.Database;
using DevExpress.Xpo;
using System.Linq;
using Xunit;

namespace AKT3.Tests
{
    public class FakturaTests : DatabaseTest
    {
        [Fact]
        public void RowShowsActsSumsAndAddsUpItsFees()
        {
            XPCzynnosc act = new XPCzynnosc(Session) { Numer_repertorium = "A 12/2026", OplatySumNotNetto = 100m, OplatySumNotVat = 23m, OplatySumNot = 123m, OplatySumOther = 7m };
            act.Save();
            new XPOplata(Session) { Id_czynnosci = act.Oid, Oplata_sadowa = 10.50m, Oplata_skarbowa = 2m }.Save();
            new XPOplata(Session) { Id_czynnosci = act.Oid, Oplata_sadowa = 4.50m }.Save();
            // This fee names an id that has no act; it must stay out of the row's sums.
            new XPOplata(Session) { Id_czynnosci = act.Oid + 1, Oplata_sadowa = 99m }.Save();

            var row = new CzynnoscWierszaFaktury(new XPCollection<XPCzynnosc>(Session).Single());

            Assert.Equal(("A 12/2026", 100m, 23m, 123m, 7m), (row.NumerRepertorium, row.NotarialnaNetto, row.NotarialnaVat, row.Notarialna, row.Other));
            // Court fee 10.50 + 4.50 = 15.00 and stamp fee 2. Pcc is 0 because every such amount
            // is null.
            Assert.Equal((15.00m, 2m, 0m), (row.Sadowa, row.Skarbowa, row.Pcc));
        }

        [Fact]
        public void RowWithoutActShowsNothing()
        {
            var row = new CzynnoscWierszaFaktury(null);

            Assert.Equal("<brak>", row.NumerRepertorium);
            // Distinct collapses all eleven amounts, so this passes only if every one is 0.
            Assert.Equal(new[] { 0m }, new[] { row.NotarialnaNetto, row.NotarialnaVat, row.Notarialna, row.Other, row.Sd, row.Pcc, row.Sadowa, row.Rs, row.Crewan, row.KsiegaWieczysta, row.Skarbowa }.Distinct());
        }
    }
}
