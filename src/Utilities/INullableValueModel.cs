/*
 * Declares an observable value holder that may hold null, with a Changed event and an IgnoreSame
 * switch.
 */
#region Header

using System;
using JetBrains.Annotations;

#endregion

namespace Tracklink.Utilities
{
  public interface INullableValueModel<TValue>
  {
    event EventHandler Changed;

    [CanBeNull] TValue Value { get; set; }

    bool IgnoreSame { get; set; }
  }
}
