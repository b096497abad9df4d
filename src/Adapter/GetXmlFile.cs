/*
 * Loads the file at the given path into a new XmlDocument and returns it.
 */
using System.Xml;
using IS.DaldeNia.BLL.NSI.Interface;

namespace IS.DaldeNia.BLL.NSI.Adapter
{
    /// <summary>
    /// Get XML-file from path
    /// </summary>
    public class GetXmlFile : IGetXmlFile
    {
        public XmlDocument GetByPath(string path)
        {
            var xmlFile = new XmlDocument();
            // With a null resolver, Load does not fetch external resources that the file refers
            // to.
            xmlFile.XmlResolver = null;
            xmlFile.Load(path);
            return xmlFile;
        }
    }
}
