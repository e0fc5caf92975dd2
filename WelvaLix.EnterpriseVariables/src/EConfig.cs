/*
 * Resolves named settings from the application configuration, letting each machine pick its own
 * values. A "ms.Environment/machines" section maps a machine name to a group name, and that group
 * becomes a brace-wrapped prefix on the lookup key, with "{Default}" used otherwise. GetVariable
 * reads plain values from "ms.Environment/variables" and remembers them through Storage.
 * GetConnectionString reads "ms.Environment/dbConnections", or the standard connectionStrings
 * section when no machines section exists. Both fall back from the prefixed key to the bare name.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;


namespace WelvaLix.EnterpriseVariables
{
    public class EConfig
    {
        /// <summary>
        /// Returns the value for an alias by checking the Storage cache first, then resolving a
        /// prefixed key and falling back to the bare alias; it throws ConfigurationErrorsException
        /// when neither key exists or the matched key has no value.
        /// </summary>
        public static string GetVariable(string variableAliasName)
        {
            #region Cache

            string variableValue = null;

            // Surrounding '@' characters are stripped, so "@Timeout@" and "Timeout" resolve the
            // same; a null alias throws here.
            var aliasName = variableAliasName.Trim('@');
            var key = "{Default}" + aliasName;

            // The cache is keyed on the bare alias, not the machine-prefixed key, and is read
            // before any section, so a stored value is returned even if the configuration would
            // now resolve differently.
            if (Storage.Get("ms.Environment/machines", "variables", aliasName, out variableValue) == true)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("[{0}, {1}] CACHE: EnvironmentVariable '{2}' has a real value = {3}", Environment.MachineName, AppDomain.CurrentDomain.FriendlyName, aliasName, variableValue));
                return variableValue;
            }
            #endregion

            #region Machine alias key
            var machinesSection = ConfigurationManager.GetSection("ms.Environment/machines") as NameValueCollection;
            if (machinesSection != null)
            {
                if (machinesSection.AllKeys.Contains(Environment.MachineName) == true)
                {
                    // For example, if the machines section maps this machine's name to "Prod",
                    // alias "Timeout" becomes key "{Prod}Timeout".
                    key = "{" + machinesSection[Environment.MachineName] + "}" + aliasName;
                }
            }
            System.Diagnostics.Trace.WriteLine(string.Format("[{0}]EnvironmentVariable has a alias key = {1}", Environment.MachineName, key));
            #endregion

            var variablesSection = ConfigurationManager.GetSection("ms.Environment/variables") as NameValueCollection;

            if (variablesSection == null)
                throw new ConfigurationErrorsException("Missing 'ms.Environment/variables' section in the config file");


            // Matching ignores case, so an entry spelled "{prod}timeout" in the file also matches.
            var realKey = variablesSection.AllKeys.FirstOrDefault(r => string.Compare(r, key, true) == 0);

            if (string.IsNullOrEmpty(realKey))
            {
                // When no prefixed entry exists, an entry named by the bare alias is accepted as a
                // machine-independent value.
                realKey = variablesSection.AllKeys.FirstOrDefault(r => string.Compare(r, aliasName, true) == 0);
                if (string.IsNullOrEmpty(realKey))
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("[{0}]EnvironmentVariable '{1}' missing in the 'ms.Environment/variables'section", Environment.MachineName, key));
                    throw new ConfigurationErrorsException(string.Format("Missing a key '{0}' in the  'ms.Environment/variables' config section", key));
                }
            }

            if (variablesSection[realKey] == null)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("[{0}]EnvironmentVariable '{1}' has no value", Environment.MachineName, key));
                throw new ConfigurationErrorsException(string.Format("Missing a value for key '{0}' in the  'ms.Environment/variables' config section", key));
            }


            variableValue = variablesSection[realKey];
            #region Cache
            System.Diagnostics.Trace.WriteLine(string.Format("[{0}]EnvironmentVariable '{1}' has a real value = {2}", Environment.MachineName, key, variableValue));
            // Only successful lookups are stored; failures throw above and leave the cache
            // untouched.
            Storage.CreateOrPut("ms.Environment/machines", "variables", aliasName, variableValue);
            #endregion
            return variableValue;
        }

        public static string GetConnectionString(string aliasName)
        {
            return GetConnectionString(aliasName, null);
        }
        /// <summary>
        /// An empty defaultValue counts as absent, so a missing entry then throws rather than
        /// returning an empty string.
        /// </summary>
        public static string GetConnectionString(string aliasName, string defaultValue)
        {
            var name = aliasName.Trim('@');
            var key = "{Default}" + name;


            var machinesSection = ConfigurationManager.GetSection("ms.Environment/machines") as NameValueCollection;
            if (machinesSection != null)
            {
                if (machinesSection.AllKeys.Contains(Environment.MachineName) == true)
                {
                    key = "{" + machinesSection[Environment.MachineName] + "}" + name;
                }
            }
            else
            {
                // Without a machines section, the standard connectionStrings section is searched
                // by exact, case-sensitive name, and the dbConnections section is never read.
                var anyConnectionString = ConfigurationManager.ConnectionStrings.Cast<ConnectionStringSettings>().FirstOrDefault(s => s.Name.Equals(name));
                if (anyConnectionString != null)
                    return anyConnectionString.ConnectionString;
                if (!string.IsNullOrEmpty(defaultValue))
                    return defaultValue;
                else
                    throw new ConfigurationErrorsException(string.Format("Missing a connectionString '{0}' in the config file", aliasName));
            }

            System.Diagnostics.Trace.WriteLine(string.Format("[{0}]GetConnectionString '{1}' has an alias key = {2}", Environment.MachineName, name, key));


            var connectionsSection = ConfigurationManager.GetSection("ms.Environment/dbConnections") as ConnectionStringsSection;

            if (connectionsSection == null && string.IsNullOrEmpty(defaultValue))
                throw new ConfigurationErrorsException("Missing 'ms.Environment/dbConnections' section in the config file");

            // Past these two checks connectionsSection is non-null, so the indexer below cannot
            // dereference null.
            if (connectionsSection == null && !string.IsNullOrEmpty(defaultValue))
                return defaultValue;

            // The prefixed key, such as "{Prod}Main", is tried first, then the bare name "Main",
            // then defaultValue; the method throws only if all three fail.
            if (connectionsSection.ConnectionStrings[key] == null)
            {
                key = name;

                if (connectionsSection.ConnectionStrings[key] == null && string.IsNullOrEmpty(defaultValue))
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("[{0}]GetConnectionString '{1}' missing a connectionString for key = {2}", Environment.MachineName, name, key));
                    throw new ConfigurationErrorsException(string.Format("Missing a connectionString '{0}' in the  'ms.Environment/dbConnections' config section", key));
                }
                if (connectionsSection.ConnectionStrings[key] == null && !string.IsNullOrEmpty(defaultValue))
                    return defaultValue;
            }

            var connectionStringValue = connectionsSection.ConnectionStrings[key].ConnectionString;
            System.Diagnostics.Trace.WriteLine(string.Format("[{0}]GetConnectionString '{1}': key = {2}", Environment.MachineName, name, key));
            return connectionStringValue;


        }
    }
}
