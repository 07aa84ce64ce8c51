/*
 * How access is matched: by computer, user or Ldap.
 */
namespace Shared.DB.Enums {
    public enum GTAccessType {
        Computer = 0,
        User = 1,
        Ldap = 2
    }
}
