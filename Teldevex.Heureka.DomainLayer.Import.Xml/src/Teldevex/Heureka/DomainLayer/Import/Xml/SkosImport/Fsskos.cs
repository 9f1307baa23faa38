/*
 * Loads a SKOS-style XML vocabulary into two dictionaries and turns concept identifiers into enum
 * values. Load reads every ns2:ConceptScheme first, then every ns2:Concept. It links each concept
 * to its scheme and flattens the concept's ns2:narrowerPartitive children into MultiResources.
 * GetEnum then looks a concept up by its about identifier and parses the last path segment of each
 * resource as a member of T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Teldevex.Heureka.DomainLayer.Import.Xml.SkosImport
{
    public class Concept
    {
        public ConceptScheme Scheme { get; set; }
        public string About { get; set; }
        public string Definition { get; set; }
        public string[] MultiResources { get; set; }
    }

    public class ConceptScheme
    {
        public string About { get; set; }
        public string Title { get; set; }
        public string Creator { get; set; }
    }

    public class Fsskos
    {
        /// <summary>
        /// Both dictionaries are keyed by the about identifier and persist across Load calls, so a
        /// later load adds entries and overwrites any with the same identifier.
        /// </summary>
        private readonly IDictionary<string, Concept> _concepts;
        private readonly IDictionary<string, ConceptScheme> _schemes;

        /// <summary>
        /// Passing a url loads immediately; with null the instance stays empty until Load is
        /// called.
        /// </summary>
        public Fsskos(string url = null)
        {
            _concepts = new Dictionary<string, Concept>();
            _schemes = new Dictionary<string, ConceptScheme>();
            if (url != null) Load(url);
        }

        public void Load(string url)
        {
            var doc = new XmlDocument();
            doc.Load(url);
            var root = doc.DocumentElement;
            if (root == null) return;

            // GetElementsByTagName matches the qualified name literally, so the document must use
            // exactly the ns1, ns2 and ns3 prefixes.
            var schemes = root.GetElementsByTagName("ns2:ConceptScheme");
            foreach (XmlNode scheme in schemes)
            {
                if (scheme.Attributes != null)
                {
                    var conceptScheme = new ConceptScheme();
                    conceptScheme.About = scheme.Attributes["ns1:about"].Value;

                    var creator = scheme["ns3:creator"];
                    if (creator != null) conceptScheme.Creator = creator.InnerText;
                    var title = scheme["ns3:title"];
                    if (title != null) conceptScheme.Title = title.InnerText;

                    _schemes[conceptScheme.About] = conceptScheme;
                }
            }

            var concepts = root.GetElementsByTagName("ns2:Concept");
            foreach (XmlNode concept in concepts)
            {
                if (concept.Attributes != null)
                {
                    var newConcept = new Concept();
                    newConcept.About = concept.Attributes["ns1:about"].Value;

                    var definition = concept["ns2:definition"];
                    if (definition != null) newConcept.Definition = definition.InnerText;

                    var inScheme = concept["ns2:inScheme"];
                    if (inScheme != null)
                    {
                        string schemeRes = inScheme.Attributes["ns1:resource"].Value;
                        // The scheme must already be in _schemes, from this or an earlier Load, or
                        // the indexer throws KeyNotFoundException.
                        newConcept.Scheme = _schemes[schemeRes];
                    }

                    newConcept.MultiResources = parseMultiResource(concept);

                    _concepts[newConcept.About] = newConcept;
                }
            }
        }

        /// <summary>
        /// Expansion depends on document order. A narrower concept loaded earlier contributes its
        /// already flattened list, while one not yet loaded contributes its own identifier. For
        /// example, if B holds [x, y] and C is unknown, children B and C give [x, y, C]. Duplicates
        /// are dropped in first-seen order, and null is returned when nothing was found.
        /// </summary>
        private string[] parseMultiResource(XmlNode concept)
        {
            var narrowers = concept.ChildNodes.Cast<XmlNode>()
                .Where(n =>
                {
                    return n.Name == "ns2:narrowerPartitive";
                });
            var retl = new List<string>();
            foreach (var narrower in narrowers)
            {
                string narrowRes = narrower.Attributes["ns1:resource"].Value;
                Concept innerConcepcept;
                if (_concepts.TryGetValue(narrowRes, out innerConcepcept) && innerConcepcept.MultiResources != null)
                {
                    foreach (string innerRes in innerConcepcept.MultiResources
                        .Where(innerRes => !retl.Contains(innerRes)))
                    {
                        retl.Add(innerRes);
                    }
                }
                else
                {
                    if (!retl.Contains(narrowRes)) retl.Add(narrowRes);
                }
            }
            return retl.Any() ? retl.ToArray() : null;
        }

        /// <summary>
        /// Only the text after the last '/' is parsed, or the whole string when there is none.
        /// Parsing is case-sensitive, so a segment that names no member of T makes Enum.Parse
        /// throw.
        /// </summary>
        public T[] GetEnum<T>(string key) where T : struct, IConvertible
        {
            Concept concept;
            _concepts.TryGetValue(key, out concept);
            if (concept == null) throw new Exception("Could not find value of " + key);

            // If the concept refers to multiple values, all of them are converted
            var resources = concept.MultiResources ?? (new[] { concept.About });
            return resources.Select(r => (T)
                            Enum.Parse(typeof(T), r.Substring(r.LastIndexOf('/') + 1)))
                            .ToArray();
        }
    }
}
