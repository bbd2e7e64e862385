/*
 * Event data carrying one untyped view object, fixed when the args are built.
 */
using System;

namespace RENVINIX.Atlas.Api.Configuration
{
  public sealed class ConfigurationViewEventArgs
  {
    public ConfigurationViewEventArgs(Object view)
    {
        this.View = view;
    }

    public Object View { get; private set; }
  }
}
