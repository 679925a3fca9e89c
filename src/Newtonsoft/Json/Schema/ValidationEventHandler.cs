#if !NO_SYSTEM_XML_SCHEMA
using System.Xml.Schema;
#endif

namespace Newtonsoft.Json.Schema
{
    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}
