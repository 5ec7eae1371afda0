// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Ralsanex.Kernos.Optical
{
    /// <summary>
    /// Measure data as an XML measurement document, for exchange.
    /// </summary>
    public class OpticalMeasurement
    {
        private readonly bool _compact;

        public OpticalMeasurement(XDocument document, bool compact)
        {
            Document = document;
            _compact = compact;
        }

        public XDocument Document { get; }

        /// <summary>
        /// The document as UTF-8 XML.
        /// </summary>
        public byte[] OpticalMeasurementAsBytes()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = !_compact }))
                {
                    Document.Save(writer);
                }

                return stream.ToArray();
            }
        }
    }
}
