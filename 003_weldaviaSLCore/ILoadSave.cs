/*
 * Lets implementers read their state from, and write it into, an XML element.
 */
using System.Xml.Linq;

namespace weldavia.SL.Core
{
    public interface ILoadSave
    {

        void LoadFrom(XElement element);

        void SaveTo(XElement element);

    }
}
