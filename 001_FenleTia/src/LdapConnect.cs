/*
 * Checks a username and password against an LDAP directory in two steps. First, a search under a
 * fixed bind account finds the entry whose cn matches the name. Then a second search, bound as
 * that entry with the given password, confirms the password. On success it returns a `User` with
 * the name, password, first mail value and an empty item list; no match or any exception returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using System.Windows.Forms;

namespace FenleTia
{
    class LdapConnect
    {

        static string ldapServer = "LDAP://ldap.example:80/ou=users,dc=example,dc=org";

        User lu;

        public User conn(string user, string pwd)
        {
            try
            {
                DirectoryEntry DeAdmin = new DirectoryEntry();
                DeAdmin.Path = ldapServer;
                DeAdmin.Username = "<LDAP_BIND_DN>";
                DeAdmin.Password = "<LDAP_BIND_PASSWORD>";
                DeAdmin.AuthenticationType = AuthenticationTypes.None;
                DirectorySearcher dsSearch = new DirectorySearcher();
                dsSearch.SearchScope = SearchScope.Subtree;
                dsSearch.SearchRoot = DeAdmin;
                // `escapeFilter` stops characters in the name from changing the filter's
                // structure, e.g. "a*" becomes "(cn=a\2a)" rather than a wildcard.
                dsSearch.Filter = "(cn=" + escapeFilter(user) + ")";
                SearchResult srSearchResult = dsSearch.FindOne();

                if (srSearchResult != null)
                {
                    DirectoryEntry newUser = srSearchResult.GetDirectoryEntry();
                    newUser.AuthenticationType = AuthenticationTypes.None;
                    // Uses the path from the first "cn" onward as the bind name, e.g.
                    // ".../cn=ann,ou=users,dc=example,dc=org" gives
                    // "cn=ann,ou=users,dc=example,dc=org".
                    String dn = newUser.Path.Substring(newUser.Path.IndexOf("cn"));
                    newUser.Username = dn;
                    newUser.Password = pwd;
                    newUser.AuthenticationType = AuthenticationTypes.None;
                    DirectorySearcher ds = new DirectorySearcher();
                    ds.SearchRoot = newUser;
                    ds.Filter = "(cn=" + escapeFilter(user) + ")";
                    ds.SearchScope = SearchScope.Subtree;
                    // This search binds with the user's own credentials; a rejected password makes
                    // it throw, and the catch turns that into null.
                    SearchResult test = ds.FindOne();
                    if (test != null)
                    {
                        // Takes the first mail value, or an empty string when the entry has none.
                        string email = test.Properties["mail"].Count > 0 ? test.Properties["mail"][0].ToString() : "";

                        List<Item> items = new List<Item>();

                        lu = new User(user, pwd);
                        lu.email = email;
                        lu.items = items;
                        

                        return lu;
                    }
                    else
                    {
                        dsSearch.Dispose();
                        return null;
                    }

                }
                else
                {
                    dsSearch.Dispose();
                    return null;
                }
            }

            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Escapes backslash, asterisk, both parentheses and NUL as a backslash plus two hex
        /// digits. Null becomes an empty string, giving the filter "(cn=)".
        /// </summary>
        private static string escapeFilter(string value)
        {
            if (value == null) return "";
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

    }

}
