using System.Collections;
using System.Linq;
using System.Windows.Threading;

namespace Tracklink.Utilities
{
  public static class Util
  {
    public static ILogger log = new ConsoleLogger();

    /// <summary>
    /// The UI thread's dispatcher; whatever starts the program sets it. Inbox events and outbox
    /// faults are raised on it.
    /// </summary>
    public static Dispatcher MainDispatcher;

    /// <summary>
    /// Readable text of a sequence: a string is one item, a dictionary entry reads key = value.
    /// </summary>
    public static string FormatEnumerable(IEnumerable items)
    {
      if (items == null || items is string)
        return "" + items;
      return string.Join("\n", items.Cast<object>().Select(item =>
        item is DictionaryEntry
          ? ((DictionaryEntry)item).Key + " = " + Format(((DictionaryEntry)item).Value)
          : Format(item)));
    }

    private static string Format(object item)
    {
      var items = item as IEnumerable;
      return items != null && !(item is string) ? "[" + FormatEnumerable(items).Replace("\n", ", ") + "]" : "" + item;
    }
  }
}
