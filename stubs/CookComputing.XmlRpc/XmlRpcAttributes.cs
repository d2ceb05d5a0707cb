// Stands in for the XML-RPC.NET library (CookComputing.XmlRpc), which NuGet does not serve: the
// attributes that name XML-RPC methods and describe their parameters.
using System;

namespace CookComputing.XmlRpc
{
  [AttributeUsage(AttributeTargets.Method)]
  public class XmlRpcMethodAttribute : Attribute
  {
    public XmlRpcMethodAttribute(string method)
    {
      Method = method;
    }

    public string Method { get; private set; }

    public string Description { get; set; }
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public class XmlRpcParameterAttribute : Attribute
  {
    public string Description { get; set; }
  }
}
