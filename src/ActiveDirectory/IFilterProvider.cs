/*
 * Turns a search filter into the filter actually sent.
 */
namespace LightLDAP.ActiveDirectory
{
  public interface IFilterProvider
  {
    string CustomFilter { get; }

    string ApplyTo(string request);
  }
}
