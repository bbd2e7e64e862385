/*
 * Exposes a detail configuration element through IDetail. Key is read-only, and setting Value
 * writes straight into the wrapped element.
 */
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Configuration
{
  internal sealed class DetailModel : IDetail
  {
    private readonly DetailElement detail;

    public DetailModel(DetailElement detail)
    {
      this.detail = detail;
    }

    public string Key
    {
      get
      {
        return detail.Key;
      }
    }

    public string Value
    {
      get
      {
        return detail.Value;
      }
      set
      {
        detail.Value = value;
      }
    }
  }
}
