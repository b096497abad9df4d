/*
 * Loads an XML file by path; the quadcopter import reads plate tags through it.
 */
using System.Xml;
namespace IS.DaldeNia.BLL.NSI.Interface
{
    public interface IGetXmlFile
    {
        XmlDocument GetByPath(string path);
    }
}
