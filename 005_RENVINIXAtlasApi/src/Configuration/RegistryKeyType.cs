/*
 * Picks the base registry key: current user or local machine.
 */
namespace RENVINIX.Atlas.Api.Configuration
{
  public enum RegistryKeyType
  {
    CurrentUser,
    LocalMachine
  }
}
