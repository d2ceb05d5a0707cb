/*
 * Declares the same observable value holder, except that its value is annotated as never null.
 */
using System;
using JetBrains.Annotations;

namespace Tracklink.Utilities
{
  public interface IValueModel<TValue>
  {
    event EventHandler Changed;

    [NotNull]
    TValue Value { get; set; }

    bool IgnoreSame { get; set; }
  }
}
