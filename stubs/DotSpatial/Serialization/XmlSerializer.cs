// Replacement for DotSpatial.Serialization, written from the program's calls: a polygon scheme
// (its categories' filters, legend texts and colours) written to and read from an XML string.
using System.Drawing;
using System.Globalization;
using System.Xml.Linq;
using DotSpatial.Symbology;

namespace DotSpatial.Serialization
{
    public class XmlSerializer
    {
        public string Serialize(object data)
        {
            // Only a polygon scheme can be written here; any other object fails this cast with
            // InvalidCastException, whereas DotSpatial's serializer writes any object graph by
            // reflection.
            var scheme = (IPolygonScheme)data;
            var root = new XElement("PolygonScheme",
                scheme.Categories.Select(c => new XElement("Category",
                    new XAttribute("Filter", c.FilterExpression ?? ""),
                    new XAttribute("Legend", c.LegendText ?? ""),
                    new XAttribute("Visible", c.LegendItemVisible),
                    Symbolizer("Symbolizer", c.Symbolizer),
                    Symbolizer("SelectionSymbolizer", c.SelectionSymbolizer))));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement Symbolizer(string name, IPolygonSymbolizer s) =>
            new XElement(name,
                new XAttribute("Fill", s.GetFillColor().ToArgb()),
                new XAttribute("Outline", s.OutlineColor.ToArgb()),
                new XAttribute("Width", s.OutlineWidth.ToString(CultureInfo.InvariantCulture)));
    }

    public class XmlDeserializer
    {
        public T Deserialize<T>(string xml)
        {
            // A PolygonScheme is built whatever T is asked for, so a T that a PolygonScheme cannot
            // be cast to throws InvalidCastException at the return.
            var scheme = new PolygonScheme();
            foreach (var c in XElement.Parse(xml).Elements("Category"))
            {
                scheme.AddCategory(new PolygonCategory(Symbolizer(c.Element("Symbolizer")))
                {
                    FilterExpression = (string)c.Attribute("Filter"),
                    LegendText = (string)c.Attribute("Legend"),
                    LegendItemVisible = (bool)c.Attribute("Visible"),
                    SelectionSymbolizer = Symbolizer(c.Element("SelectionSymbolizer"))
                });
            }
            return (T)(object)scheme;
        }

        private static PolygonSymbolizer Symbolizer(XElement e) =>
            new PolygonSymbolizer(Color.FromArgb((int)e.Attribute("Fill")), Color.FromArgb((int)e.Attribute("Outline")),
                double.Parse((string)e.Attribute("Width"), CultureInfo.InvariantCulture));
    }
}
