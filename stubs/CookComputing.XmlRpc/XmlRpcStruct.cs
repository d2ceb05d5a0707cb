// Stands in for the XML-RPC.NET library (CookComputing.XmlRpc): an XML-RPC struct, its members
// keyed by name.
using System;
using System.Collections;

namespace CookComputing.XmlRpc
{
  [Serializable]
  public class XmlRpcStruct : Hashtable
  {
  }
}
