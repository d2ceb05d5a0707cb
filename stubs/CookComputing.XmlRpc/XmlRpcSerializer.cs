// Stands in for the XML-RPC.NET library (CookComputing.XmlRpc): reads and writes XML-RPC
// methodCall and methodResponse documents, and fits the values read to a method's parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
  internal static class XmlRpcSerializer
  {
    public static string WriteCall(string methodName, IEnumerable<object> args, bool useIntTag, bool useStringTag)
    {
      return Write(w => {
        w.WriteStartElement("methodCall");
        w.WriteElementString("methodName", methodName);
        w.WriteStartElement("params");
        foreach (var arg in args) {
          w.WriteStartElement("param");
          WriteValue(w, arg, useIntTag, useStringTag);
          w.WriteEndElement();
        }
        w.WriteEndElement();
        w.WriteEndElement();
      });
    }

    /// <summary>
    /// A void method answers with no param.
    /// </summary>
    public static string WriteResponse(object result, bool isVoid)
    {
      return Write(w => {
        w.WriteStartElement("methodResponse");
        w.WriteStartElement("params");
        if (!isVoid) {
          w.WriteStartElement("param");
          WriteValue(w, result, true, true);
          w.WriteEndElement();
        }
        w.WriteEndElement();
        w.WriteEndElement();
      });
    }

    public static string WriteFault(int code, string message)
    {
      var fault = new XmlRpcStruct();
      fault["faultCode"] = code;
      fault["faultString"] = message;
      return Write(w => {
        w.WriteStartElement("methodResponse");
        w.WriteStartElement("fault");
        WriteValue(w, fault, true, true);
        w.WriteEndElement();
        w.WriteEndElement();
      });
    }

    public static object[] ReadCall(Stream stream, out string methodName)
    {
      var doc = new XmlDocument();
      doc.Load(stream);
      var nameNode = doc.SelectSingleNode("/methodCall/methodName");
      if (nameNode == null)
        throw new FormatException("The request is not an XML-RPC methodCall.");
      methodName = nameNode.InnerText.Trim();
      return doc.SelectNodes("/methodCall/params/param/value").Cast<XmlElement>().Select(ReadValue).ToArray();
    }

    /// <summary>
    /// Gives the single returned value, or null when none came back; a fault throws.
    /// </summary>
    public static object ReadResponse(Stream stream)
    {
      var doc = new XmlDocument();
      doc.Load(stream);
      var fault = (XmlElement)doc.SelectSingleNode("/methodResponse/fault/value");
      if (fault != null) {
        var faultStruct = ReadValue(fault) as Hashtable ?? new Hashtable();
        // A fault comes out of this stub as an InvalidOperationException whose message carries the
        // code and the string; XML-RPC.NET instead throws an XmlRpcFaultException that exposes
        // FaultCode and FaultString.
        throw new InvalidOperationException("XML-RPC fault " + faultStruct["faultCode"] + ": " + faultStruct["faultString"]);
      }
      if (doc.SelectSingleNode("/methodResponse/params") == null)
        throw new FormatException("The response is not an XML-RPC methodResponse.");
      var value = (XmlElement)doc.SelectSingleNode("/methodResponse/params/param/value");
      return value == null ? null : ReadValue(value);
    }

    /// <summary>
    /// Fits the values of a call to the parameters: a params parameter gathers all trailing values
    /// into its array, and an array becomes the parameter's array type.
    /// </summary>
    public static object[] FitArguments(object[] values, ParameterInfo[] parameters)
    {
      int last = parameters.Length - 1;
      bool gathers = last >= 0 && parameters[last].IsDefined(typeof(ParamArrayAttribute), false);
      if (gathers ? values.Length < last : values.Length != parameters.Length)
        throw new ArgumentException("Expected " + parameters.Length + " parameters, got " + values.Length + ".");
      var args = new object[parameters.Length];
      for (int i = 0; i < parameters.Length; i++) {
        args[i] = gathers && i == last
          ? ToArray(values.Skip(last), parameters[last].ParameterType.GetElementType())
          : Fit(values[i], parameters[i].ParameterType);
      }
      return args;
    }

    public static object Fit(object value, Type type)
    {
      if (value == null || type.IsInstanceOfType(value))
        return value;
      var array = value as object[];
      if (array != null && type.IsArray)
        return ToArray(array, type.GetElementType());
      throw new ArgumentException("Cannot pass " + value.GetType().Name + " as " + type.Name + ".");
    }

    private static Array ToArray(IEnumerable<object> values, Type elementType)
    {
      var items = values.Select(v => Fit(v, elementType)).ToArray();
      var array = Array.CreateInstance(elementType, items.Length);
      Array.Copy(items, array, items.Length);
      return array;
    }

    private static string Write(Action<XmlWriter> body)
    {
      var text = new StringBuilder();
      using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true })) {
        body(writer);
      }
      return "<?xml version=\"1.0\"?>\n" + text;
    }

    /// <summary>
    /// Only int, boolean, string, struct and array values are written here; XML-RPC.NET also writes
    /// double, DateTime and byte[] values as double, dateTime.iso8601 and base64, which this stub
    /// refuses with NotSupportedException.
    /// </summary>
    private static void WriteValue(XmlWriter w, object value, bool useIntTag, bool useStringTag)
    {
      w.WriteStartElement("value");
      if (value is int) {
        w.WriteElementString(useIntTag ? "int" : "i4", ((int)value).ToString(CultureInfo.InvariantCulture));
      } else if (value is bool) {
        w.WriteElementString("boolean", (bool)value ? "1" : "0");
      } else if (value is string) {
        if (useStringTag)
          w.WriteElementString("string", (string)value);
        else
          w.WriteString((string)value);
      } else if (value is IDictionary) {
        w.WriteStartElement("struct");
        foreach (DictionaryEntry entry in (IDictionary)value) {
          w.WriteStartElement("member");
          w.WriteElementString("name", entry.Key.ToString());
          WriteValue(w, entry.Value, useIntTag, useStringTag);
          w.WriteEndElement();
        }
        w.WriteEndElement();
      } else if (value is IEnumerable) {
        w.WriteStartElement("array");
        w.WriteStartElement("data");
        foreach (var item in (IEnumerable)value)
          WriteValue(w, item, useIntTag, useStringTag);
        w.WriteEndElement();
        w.WriteEndElement();
      } else {
        throw new NotSupportedException("XML-RPC cannot carry " + (value == null ? "null" : value.GetType().Name) + ".");
      }
      w.WriteEndElement();
    }

    private static object ReadValue(XmlElement value)
    {
      var typed = value.ChildNodes.OfType<XmlElement>().FirstOrDefault();
      if (typed == null)
        return value.InnerText;
      switch (typed.Name) {
        case "int":
        case "i4":
          return int.Parse(typed.InnerText.Trim(), CultureInfo.InvariantCulture);
        case "boolean":
          return typed.InnerText.Trim() == "1";
        case "string":
          return typed.InnerText;
        case "array":
          return typed.SelectNodes("data/value").Cast<XmlElement>().Select(ReadValue).ToArray();
        case "struct":
          var result = new XmlRpcStruct();
          foreach (XmlElement member in typed.SelectNodes("member"))
            result[member["name"].InnerText] = ReadValue(member["value"]);
          return result;
        // The tags XML-RPC.NET also reads, such as double, dateTime.iso8601 and base64, end up
        // here too, so this stub cannot read them.
        default:
          throw new NotSupportedException("XML-RPC type <" + typed.Name + "> is not supported.");
      }
    }
  }
}
