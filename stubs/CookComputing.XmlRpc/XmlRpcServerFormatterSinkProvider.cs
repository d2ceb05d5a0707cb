// Stands in for the XML-RPC.NET library (CookComputing.XmlRpc): a server channel sink that turns an
// XML-RPC methodCall into a remoting call of the method carrying that XmlRpcMethod name on the
// object marshaled at the request's URI, and writes its methodResponse or a fault.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Text;

namespace CookComputing.XmlRpc
{
  public class XmlRpcServerFormatterSinkProvider : IServerChannelSinkProvider
  {
    public IServerChannelSinkProvider Next { get; set; }

    public IServerChannelSink CreateSink(IChannelReceiver channel)
    {
      return new XmlRpcServerFormatterSink(Next == null ? null : Next.CreateSink(channel));
    }

    public void GetChannelData(IChannelDataStore channelData)
    {
    }

    private sealed class XmlRpcServerFormatterSink : IServerChannelSink
    {
      private readonly IServerChannelSink _next;

      public XmlRpcServerFormatterSink(IServerChannelSink next)
      {
        _next = next;
      }

      public IServerChannelSink NextChannelSink
      {
        get { return _next; }
      }

      public IDictionary Properties
      {
        get { return null; }
      }

      public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg,
        ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMsg,
        out ITransportHeaders responseHeaders, out Stream responseStream)
      {
        string body;
        try {
          body = Dispatch(sinkStack, requestHeaders, requestStream);
        } catch (Exception e) {
          body = XmlRpcSerializer.WriteFault(1, e.Message);
        }
        responseMsg = null;
        responseHeaders = new TransportHeaders();
        responseHeaders["Content-Type"] = "text/xml";
        responseStream = new MemoryStream(Encoding.UTF8.GetBytes(body));
        return ServerProcessing.Complete;
      }

      private string Dispatch(IServerChannelSinkStack sinkStack, ITransportHeaders requestHeaders, Stream requestStream)
      {
        string methodName;
        object[] values = XmlRpcSerializer.ReadCall(requestStream, out methodName);
        string uri = ((string)requestHeaders[CommonTransportKeys.RequestUri]).Split('?')[0].TrimStart('/');
        // The root and /RPC2 are one endpoint, as in most XML-RPC servers.
        if (uri.Length == 0)
          uri = "RPC2";
        Type type = RemotingServices.GetServerTypeForUri(uri);
        if (type == null)
          throw new RemotingException("No object is served at " + uri + ".");
        MethodInfo method = type.GetMethods().FirstOrDefault(m => {
          var attribute = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(m, typeof(XmlRpcMethodAttribute));
          return attribute != null && attribute.Method == methodName;
        });
        if (method == null)
          throw new MissingMethodException("Unknown method " + methodName + ".");
        var parameters = method.GetParameters();
        var call = new MethodCall(new[] {
          new Header("__Uri", uri),
          new Header("__TypeName", type.AssemblyQualifiedName),
          new Header("__MethodName", method.Name),
          new Header("__MethodSignature", parameters.Select(p => p.ParameterType).ToArray()),
          new Header("__Args", XmlRpcSerializer.FitArguments(values, parameters))
        });
        IMessage response;
        ITransportHeaders headers;
        Stream stream;
        _next.ProcessMessage(sinkStack, call, requestHeaders, null, out response, out headers, out stream);
        var result = (IMethodReturnMessage)response;
        if (result.Exception != null)
          throw result.Exception;
        return XmlRpcSerializer.WriteResponse(result.ReturnValue, method.ReturnType == typeof(void));
      }

      public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg,
        ITransportHeaders headers, Stream stream)
      {
        throw new NotSupportedException();
      }

      public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg,
        ITransportHeaders headers)
      {
        return null;
      }
    }
  }
}
