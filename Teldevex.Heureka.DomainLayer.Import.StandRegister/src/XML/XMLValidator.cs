/*
 * Validates an XmlDocument against one fixed XSD file and throws as soon as validation reports any
 * problem.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.IO;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.XML
{
    public class XMLValidator
    {
        /// <summary>
        /// The path is built once, at construction, from the working directory at that moment.
        /// </summary>
        private string _schemaPath = Path.Combine(Environment.CurrentDirectory, "XML" + @"\Schemas") + @"\ex637009.xsd"; 

        public void Validate(XmlDocument xml)
        {
            string xsdPathPrefix = @"file:///";
            string xsdNamespace = null;
            string xsdPath = xsdPathPrefix + _schemaPath;
            // Passing a null namespace makes the schema set use the target namespace declared
            // inside the XSD.
            xml.Schemas.Add(xsdNamespace, xsdPath);
            // The handler receives both warnings and errors, so either one aborts validation.
            xml.Validate(new ValidationEventHandler(ValidationEventHandler));
        }
        private void ValidationEventHandler(object sender, ValidationEventArgs validationEventArgs)
        {
            throw new ApplicationException("Fel vid validering av xml");
        }


    }
}
