/*
 * Gives XmlSerializer the shape of a TERC change file, in which each "zmiana" element becomes one
 * zmianyZmiana whose fields, matched by name to child elements, hold a unit's values before and
 * after a change.
 */
using System.Xml.Serialization;

namespace AKT3.Classes.Teryt.Import.Terc
{
    /// <summary>
    /// A TERC change file: root "zmiany" with one "zmiana" element per change.
    /// </summary>
    [XmlRoot("zmiany")]
    public class TercZmianyXml
    {
        /// <summary>
        /// Without a wrapper element, the "zmiana" elements sit directly under "zmiany".
        /// </summary>
        [XmlElement("zmiana")]
        public zmianyZmiana[] Items;
    }

    public class zmianyZmiana
    {
        public string TypKorekty;
        public string WojPrzed;
        public string PowPrzed;
        public string GmiPrzed;
        public string RodzPrzed;
        public string StanPrzed;
        public string WojPo;
        public string PowPo;
        public string GmiPo;
        public string RodzPo;
        public string NazwaPo;
        public string NazwaDodatkowaPo;
        public string StanPo;
    }
}
