/*
 * Reads group data from the Windows domain through System.DirectoryServices.AccountManagement.
 * GetGroupsForCurrentUser resolves the logged-in user's authorization groups and passes them to
 * GTConfigDb.Instance.RefreshLdapResult; the two member-listing methods return the user principals
 * of a group found either from a comma-separated query or by a plain name. Each method catches
 * every exception and logs it at Debug level, so callers get an empty list or no refresh instead
 * of an exception.
 */
using System;
using System.Linq;
using Shared.Extensions;
using GARDENOR.Shared.Config;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using NLog;

namespace GARDENOR.Shared.Ldap
{
  public static class GTLdapRequester
  {
    public static void GetGroupsForCurrentUser()
    {
      Logger.Info("Request LDAP");

      try
      {
        // GetGroupsForUser already catches its own exceptions, so this outer handler only sees
        // failures outside it.
        GetGroupsForUser(Environment.UserName);
      }
      catch (Exception e)
      {
        Logger.Debug(e);
      }
      
      Logger.Info("LDAP finished");
    }

    public static void GetGroupsForUser(string name)
    {
      try
      {
        using (PrincipalContext pc = new PrincipalContext(ContextType.Domain))
        {
          using (UserPrincipal uf = UserPrincipal.FindByIdentity(pc, name))
          {
            // An unknown user gives a null uf, and an empty list is still passed on, so
            // RefreshLdapResult runs even when no groups are found.
            List<Principal> principals = uf?.GetAuthorizationGroups().ToList() ??
                                         new List<Principal>();

            GTConfigDb.Instance.RefreshLdapResult(principals);
          }
        }
      }
      catch (Exception e)
      {
        Logger.Debug(e);
      }
    }

    public static IEnumerable<UserPrincipal> GetMemberOfGroup(string query)
    {
      try
      {
        string[] queryArray = query.Split(',');
        // The group name is the value after '=' in the first comma-separated part, trimmed:
        // "CN=Eng,OU=Groups" gives "Eng". A first part without '=' throws
        // IndexOutOfRangeException, which the catch turns into an empty result.
        string groupName = queryArray[0].Split('=')[1].Trim();

        using (PrincipalContext pc = new PrincipalContext(ContextType.Domain))
        {
          using (GroupPrincipal findGroup = new GroupPrincipal(pc, groupName))
          {
            using (PrincipalSearcher ps = new PrincipalSearcher(findGroup))
            {
              foreach (Principal found in ps.FindAll())
              {
                if (found is GroupPrincipal group)
                {
                  // Only a group whose distinguished name equals "CN=" + groupName + "," + query,
                  // ignoring case, is accepted; the first match returns its members and ends the
                  // search, keeping only user principals whose Name is not empty.
                  if (string.Equals(group.DistinguishedName, "CN=" + groupName + "," + query,
                    StringComparison.OrdinalIgnoreCase))
                  {
                    return group.GetMembers().OfType<UserPrincipal>()
                      .Where(principal => !principal.Name.IsEmpty()).ToList();
                  }
                }
              }

              // Reached only when the search ran but no found group matched.
              Logger.Info("Invalid Group Name: {0}", groupName);
            }
          }
        }
      }
      catch (Exception e)
      {
        Logger.Debug(e);
      }

      return new List<UserPrincipal>(0);
    }

    public static IEnumerable<UserPrincipal> ListGroup(string groupName)
    {
      try
      {
        using (PrincipalContext pc = new PrincipalContext(ContextType.Domain))
        {
          using (GroupPrincipal findGroup = new GroupPrincipal(pc, groupName))
          {
            using (PrincipalSearcher ps = new PrincipalSearcher(findGroup))
            {
              // FindOne takes the first principal matching the name; unlike GetMemberOfGroup, no
              // distinguished-name check is made.
              Principal find = ps.FindOne();

              if (find is GroupPrincipal group)
              {
                return group.GetMembers().OfType<UserPrincipal>()
                  .Where(principal => !principal.Name.IsEmpty()).ToList();
              }
            }
          }
        }

        // Logged when nothing was found or the match was not a group.
        Logger.Info("Invalid Group Name: {0}", groupName);
      }
      catch (Exception e)
      {
        Logger.Debug(e);
      }

      return new List<UserPrincipal>(0);
    }

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
  }
}
