using System;

namespace Tracklink.Utilities
{
  public class ValueModel<TValue> : IValueModel<TValue>
  {
    private TValue _value;

    public ValueModel(TValue value)
    {
      _value = value;
    }

    public event EventHandler Changed;

    /// <summary>
    /// With IgnoreSame, setting a value equal to the current one raises no Changed.
    /// </summary>
    public TValue Value
    {
      get { return _value; }
      set
      {
        if (IgnoreSame && Equals(_value, value))
          return;
        _value = value;
        if (Changed != null)
          Changed(this, EventArgs.Empty);
      }
    }

    public bool IgnoreSame { get; set; }
  }
}
