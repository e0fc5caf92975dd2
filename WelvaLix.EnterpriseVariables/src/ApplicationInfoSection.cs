using System.Configuration;

namespace WelvaLix.EnterpriseVariables
{
    /// <summary>
    /// The 'ms.Environment/applicationInfo' section: names the deployed application, which a
    /// hosted application looks up in Targets.deployedApplicationFullName.
    /// </summary>
    public class ApplicationInfoSection : ConfigurationSection
    {
        [ConfigurationProperty("runtimeFullName", IsRequired = true)]
        public string Name
        {
            get { return (string)this["runtimeFullName"]; }
            set { this["runtimeFullName"] = value; }
        }

        /// <summary>
        /// The deployed application's name from the configuration file.
        /// </summary>
        public static string RuntimeFullName
        {
            get
            {
                var section = ConfigurationManager.GetSection("ms.Environment/applicationInfo") as ApplicationInfoSection;
                if (section == null)
                    throw new ConfigurationErrorsException("Missing 'ms.Environment/applicationInfo' section in the config file");
                return section.Name;
            }
        }
    }
}
