// Stands in for the XML-RPC.NET library (CookComputing.XmlRpc): makes a client proxy for an
// interface whose methods carry XmlRpcMethod names, posting each call to the proxy's Url.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;

namespace CookComputing.XmlRpc
{
  public static class XmlRpcProxyGen
  {
    public static T Create<T>()
    {
      return (T)new XmlRpcClientProxy(typeof(T)).GetTransparentProxy();
    }

    private sealed class XmlRpcClientProxy : RealProxy
    {
      private string _url;
      private bool _useIntTag;
      private bool _useStringTag;

      public XmlRpcClientProxy(Type type) : base(type)
      {
      }

      public override IMessage Invoke(IMessage msg)
      {
        var call = (IMethodCallMessage)msg;
        try {
          var method = (MethodInfo)call.MethodBase;
          object result = method.DeclaringType == typeof(IXmlRpcProxy)
            ? Setting(method.Name, call.Args)
            : Post(method, call.Args);
          return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        } catch (Exception e) {
          return new ReturnMessage(e, call);
        }
      }

      private object Setting(string accessor, object[] args)
      {
        switch (accessor) {
          case "get_Url": return _url;
          case "set_Url": _url = (string)args[0]; break;
          case "get_UseIntTag": return _useIntTag;
          case "set_UseIntTag": _useIntTag = (bool)args[0]; break;
          case "get_UseStringTag": return _useStringTag;
          case "set_UseStringTag": _useStringTag = (bool)args[0]; break;
        }
        return null;
      }

      private object Post(MethodInfo method, object[] args)
      {
        var attribute = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(XmlRpcMethodAttribute));
        if (attribute == null)
          throw new NotSupportedException(method.Name + " carries no XmlRpcMethod name.");
        var parameters = method.GetParameters();
        var values = new List<object>(args);
        // A params array goes out as separate trailing parameters.
        if (parameters.Length > 0 && parameters[parameters.Length - 1].IsDefined(typeof(ParamArrayAttribute), false)) {
          values.RemoveAt(values.Count - 1);
          values.AddRange(((IEnumerable)args[args.Length - 1]).Cast<object>());
        }
        byte[] body = Encoding.UTF8.GetBytes(XmlRpcSerializer.WriteCall(attribute.Method, values, _useIntTag, _useStringTag));

        var request = (HttpWebRequest)WebRequest.Create(_url);
        request.Method = "POST";
        request.ContentType = "text/xml";
        request.ContentLength = body.Length;
        // This stub sends every request directly, with no web proxy. The library's client protocol
        // uses the default web proxy unless its Proxy property is set.
        request.Proxy = null;
        request.ServicePoint.Expect100Continue = false;
        using (var stream = request.GetRequestStream()) {
          stream.Write(body, 0, body.Length);
        }
        using (var response = request.GetResponse())
        using (var stream = response.GetResponseStream()) {
          object result = XmlRpcSerializer.ReadResponse(stream);
          return method.ReturnType == typeof(void) ? null : XmlRpcSerializer.Fit(result, method.ReturnType);
        }
      }
    }
  }
}
