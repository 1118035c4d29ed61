using System.Xml.Linq;

namespace RICBox.Core
{
    /// <summary>
    /// Handles the manipulation of XML documents for UI diagrams.
    /// </summary>
    public class DiagramTokenManipulator
    {
        /// <summary>
        /// The payload to manipulate
        /// </summary>
        public string Xml { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramTokenManipulator"/> class.
        /// </summary>
        /// <param name="xml">The xml to manipulate.</param>
        public DiagramTokenManipulator(string xml)
        {
            Xml = xml;
        }

        /// <summary>
        /// Replaces the index.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="index">The index.</param>
        /// <returns>the new string value.</returns>
        public static string ReplaceIndex(string value, string index)
        {
            // Only one placeholder case is replaced: when "{x}" is present, any "{X}" in the same
            // value stays as is.
            if (value.Contains("{x}"))
            {
                value = value.Replace("{x}", index);
            }
            else if (value.Contains("{X}"))
            {
                value = value.Replace("{X}", index);
            }

            return value;
        }

        /// <summary>
        /// Replaces the index keys.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>the adjusted xml payload.</returns>
        public string ReplaceIndexKeys(string index)
        {
            // The document is re-parsed from Xml on every call, so the stored payload is never
            // changed and each call starts from the template.
            XDocument xml = XDocument.Parse(Xml);

            // Loop through all the elements and replace the index placeholders in their attribute values
            foreach (var element in xml.Element("XtraSerializer").Element("Items").Elements())
            {
                // Each top-level item and all its descendants get the replacement, e.g. "Reg{x}"
                // with index "3" becomes "Reg3".
                WalkElementRecursive(element, (element) =>
                {
                    foreach (var attr in element.Attributes())
                    {
                        // DiagramName attributes keep their placeholders untouched.
                        if (attr.Name != "DiagramName")
                        {
                            string value = attr.Value;
                            value = ReplaceIndex(value, index);

                            attr.SetValue(value);
                        }
                    }
                });
            }

            return xml.ToString();
        }

        /// <summary>
        /// Walks the element and its children recursively.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="action">The action to perform on each element.</param>
        private void WalkElementRecursive(XElement element, Action<XElement> action)
        {
            action(element);

            foreach (var child in element.Elements())
            {
                // Recursion depth equals element nesting depth, so a very deeply nested payload
                // can exhaust the stack.
                WalkElementRecursive(child, action);
            }
        }
    }
}
