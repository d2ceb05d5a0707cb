// Stands in for the XML-RPC.NET library (CookComputing.XmlRpc): the settings every proxy made by
// XmlRpcProxyGen carries.
namespace CookComputing.XmlRpc
{
  public interface IXmlRpcProxy
  {
    /// <summary>
    /// The address each call is posted to.
    /// </summary>
    string Url { get; set; }

    /// <summary>
    /// An int goes out in &lt;int&gt; when set, else in &lt;i4&gt;.
    /// </summary>
    bool UseIntTag { get; set; }

    /// <summary>
    /// A string goes out in &lt;string&gt; when set, else bare in &lt;value&gt;.
    /// </summary>
    bool UseStringTag { get; set; }
  }
}
