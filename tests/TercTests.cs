/*
 * Register builds a TERC register as XML in either of two layouts. The 2016 and 2019 files differ
 * only in the name of gmina 0201022. A code concatenates WOJ, POW, GMI and RODZ, giving "02",
 * "0201" or "0201011". The tests cover repeated imports, versioning when a newer register arrives,
 * the built-in server registers, change files, lookups by day, and a second create.
 */
using AKT3.Classes;
using AKT3.Classes.XPO.Database;
using AKT3.Example;
using System;
using System.Linq;
using Xunit;

namespace AKT3.Tests
{
    public class TercTests : DatabaseTest
    {
        /// <summary>
        /// 9999-12-31, the "no end" date that open entries carry in AktywneDo.
        /// </summary>
        static readonly DateTime Max = Vars.GetMaxDateTime();

        /// <summary>
        /// A register file dated date; each row is "WOJ|POW|GMI|RODZ|NAZWA|additional name", in the
        /// &lt;col name="WOJ"&gt; layout or the &lt;WOJ&gt; layout.
        /// </summary>
        static string Register(string date, bool cols, params string[] rows)
        {
            // The seventh value is the register date appended to each row. The additional-name tag
            // differs between the two layouts.
            string[] names = { "WOJ", "POW", "GMI", "RODZ", "NAZWA", cols ? "NAZDOD" : "NAZWA_DOD", "STAN_NA" };
            // For example, "02|01|01|1|Bolesławiec|gmina miejska" plus "|2016-01-01" splits into
            // seven values, one per name. A row needs exactly six fields to stay within names.
            string body = string.Concat(rows.Select(row => "<row>" + string.Concat((row + "|" + date).Split('|').Select((v, i) =>
                cols ? $"<col name=\"{names[i]}\">{v}</col>" : $"<{names[i]}>{v}</{names[i]}>")) + "</row>"));
            return $"<teryt><catalog name=\"TERC\" type=\"all\" date=\"{date}\">{body}</catalog></teryt>";
        }

        /// <summary>
        /// The 2016 file uses the col layout and the 2019 file the element layout, so one import of
        /// each covers both.
        /// </summary>
        static readonly string File2016 = Register("2016-01-01", true, "02||||DOLNOŚLĄSKIE|województwo", "02|01|||bolesławiecki|powiat",
            "02|01|01|1|Bolesławiec|gmina miejska", "02|01|02|2|Bolesławiec|gmina wiejska");
        static readonly string File2019 = Register("2019-01-01", false, "02||||DOLNOŚLĄSKIE|województwo", "02|01|||bolesławiecki|powiat",
            "02|01|01|1|Bolesławiec|gmina miejska", "02|01|02|2|Nowa|gmina wiejska");

        [Fact]
        public void UpdateImportsRegisterAndReloadingAddsNothing()
        {
            Assert.True(XPTerc.Update(File2016, Session));
            // This second import of the same file must add nothing; the next assertion still finds
            // four codes.
            XPTerc.Update(File2016, Session);

            Assert.Equal(new[] { "02", "0201", "0201011", "0201022" }, XPTerc.GetAll(Session).Select(t => t.Kod).OrderBy(k => k));
            XPTerc gmina = XPTerc.GetByKod("0201011", Session).Single();
            // NazwaIdx joins the code, voivodeship, district, name and additional name.
            Assert.Equal("0201011 DOLNOŚLĄSKIE bolesławiecki Bolesławiec gmina miejska", gmina.NazwaIdx);
            Assert.Equal(new DateTime(2016, 1, 1), gmina.AktywneOd);
            Assert.Equal(Max, gmina.AktywneDo);
        }

        [Fact]
        public void NewerRegisterClosesChangedEntriesAndReopensUnchanged()
        {
            XPTerc.Update(File2016, Session);
            XPTerc.Update(File2019, Session);
            XPTerc.Update(File2019, Session);

            XPTerc unchanged = XPTerc.GetByKod("0201011", Session).Single();
            Assert.Equal((new DateTime(2016, 1, 1), new DateTime(2019, 1, 1), Max), (unchanged.AktywneOd, unchanged.StanNa, unchanged.AktywneDo));
            var changed = XPTerc.GetByKod("0201022", Session).Select(t => (t.Nazwa, t.AktywneOd, t.AktywneDo));
            // The renamed gmina closes on 2018-12-31, the day before the 2019 date, and a new
            // version opens on 2019-01-01. Five entries means four plus that one version, even
            // after the repeated 2019 import.
            Assert.Equal(new[] { ("Nowa", new DateTime(2019, 1, 1), Max), ("Bolesławiec", new DateTime(2016, 1, 1), new DateTime(2018, 12, 31)) }, changed);
            Assert.Equal(5, XPTerc.GetAll(Session).Count);
        }

        [Fact]
        public void UpdateFromServerLoadsBuiltInRegisters()
        {
            Assert.True(XPTerc.UpdateFromServer(Session));

            // The built-in registers hold seven entries, all active now. 0201062 exists on
            // 2023-01-01 but not on 2022-01-01.
            Assert.Equal(7, XPTerc.GetAll(Session).Count);
            Assert.Equal(7, XPTerc.GetActive(DateTime.Now, Session).Count);
            Assert.Equal("Warta Bolesławiecka", XPTerc.GetByKod("0201062", new DateTime(2023, 1, 1), Session).Single().Nazwa);
            Assert.Empty(XPTerc.GetByKod("0201062", new DateTime(2022, 1, 1), Session));
        }

        [Fact]
        public void ChangesCloseOldCodesAndOpenNewOnes()
        {
            XPTerc.Update(File2016, Session);
            // Codes are sliced 2+2+2+1. RodzPo is padded with a space and CRLF, and a "D" change
            // passes seven spaces as its before code.
            string zmiana(string typ, string przed, string po, string nazwa) =>
                $"<zmiana><TypKorekty>{typ}</TypKorekty><WojPrzed>{przed.Substring(0, 2)}</WojPrzed><PowPrzed>{przed.Substring(2, 2)}</PowPrzed><GmiPrzed>{przed.Substring(4, 2)}</GmiPrzed><RodzPrzed>{przed.Substring(6)}</RodzPrzed><StanPrzed>2017-01-01</StanPrzed>"
                + $"<WojPo>{po.Substring(0, 2)}</WojPo><PowPo>{po.Substring(2, 2)}</PowPo><GmiPo>{po.Substring(4, 2)}</GmiPo><RodzPo> {po.Substring(6)}\r\n</RodzPo><NazwaPo>{nazwa}</NazwaPo><NazwaDodatkowaPo>gmina wiejska</NazwaDodatkowaPo><StanPo>2017-01-01</StanPo></zmiana>";

            Assert.True(XPTerc.Changes("<zmiany>" + zmiana("M", "0201022", "0201023", "Nowa") + zmiana("U", "0201011", "0201011", "Stara")
                + zmiana("D", "       ", "0201099", "Dodana") + "</zmiany>", Session));

            // M and U close the old codes on 2016-12-31, the day before StanPo.
            Assert.Equal(new DateTime(2016, 12, 31), XPTerc.GetByKod("0201022", Session).Single().AktywneDo);
            Assert.Equal(new DateTime(2016, 12, 31), XPTerc.GetByKod("0201011", Session).Single().AktywneDo);
            XPTerc moved = XPTerc.GetByKod("0201023", Session).Single();
            // The moved code opens on 2017-01-02.
            Assert.Equal(("0201023 DOLNOŚLĄSKIE bolesławiecki Nowa gmina wiejska", new DateTime(2017, 1, 2), Max), (moved.NazwaIdx, moved.AktywneOd, moved.AktywneDo));
            Assert.Equal("Dodana", XPTerc.GetByKod("0201099", Session).Single().Nazwa);
        }

        [Fact]
        public void ChangesRejectEmptyTextAndTextThatIsNoChangeFile()
        {
            // Blank text, a register file, text that is not XML, and a change file with no changes
            // all give false.
            Assert.False(XPTerc.Changes(" ", Session));
            Assert.False(XPTerc.Changes(File2016, Session));
            Assert.False(XPTerc.Changes("no xml", Session));
            Assert.False(XPTerc.Changes("<zmiany></zmiany>", Session));
        }

        [Fact]
        public void LookUpsSelectEntriesActiveOnTheDay()
        {
            XPTerc.Update(File2016, Session);
            XPTerc.Update(File2019, Session);

            // Names split on separators; the district matches "bolesławiec" too but has no seven-character code.
            Assert.Equal(new[] { "0201022 Nowa(gmina wiejska)", "0201011 Bolesławiec(gmina miejska)" },
                XPTerc.GetActiveGminy("Nowa;bolesławiec", new DateTime(2019, 6, 1)).Select(t => t.ToString()));
            // A name and a code that name the same gmina give a single entry.
            Assert.Equal("0201022", XPTerc.GetActiveGminy("Nowa, 0201022", new DateTime(2019, 6, 1)).Single().Kod);
            Assert.Equal(2, XPTerc.GetActiveGminy().Count);
            // By day: an entry ending on 2018-12-31 is still active late on that day.
            Assert.Equal("Bolesławiec", XPTerc.GetByKod("0201022", new DateTime(2018, 12, 31, 23, 59, 0), Session).Single().Nazwa);
            XPTerc nowa = XPTerc.GetByKod("0201022", new DateTime(2019, 1, 1), Session).Single();
            Assert.Equal(("Nowa", "DOLNOŚLĄSKIE", "bolesławiecki"), (nowa.Nazwa, nowa.Wojewodztwo(), nowa.Powiat()));
            // Without a day, all four 0201 entries count, including both versions of 0201022. On
            // 2018-06-01 only three are active.
            Assert.Equal(4, XPTerc.GetByKodLike("0201", Session).Count);
            Assert.Equal(new[] { "0201", "0201011", "0201022" }, XPTerc.GetByKodLike("0201", new DateTime(2018, 6, 1)).Select(t => t.Kod));
            // Active on 2019-01-01: 02, 0201, 0201011 and the new 0201022. The old 0201022 closed
            // the day before.
            Assert.Equal(4, XPTerc.GetActive(new DateTime(2019, 1, 1), Session).Count);
        }

        [Fact]
        public void SecondCreateFailsAndKeepsTheData()
        {
            XPTerc.Update(File2016, Session);

            // The tables already exist, so create throws, and the four imported entries remain.
            Assert.ThrowsAny<Exception>(() => Program.Main(new[] { "create" }));
            Assert.Equal(4, XPTerc.GetAll(Session).Count);
        }
    }
}
