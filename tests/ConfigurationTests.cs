/*
 * Checks what EConfig reads from the test configuration file (variables, connection strings and a
 * custom binding's transport element) and makes xUnit run this class ahead of every other test
 * collection. The assembly attributes turn off parallel runs and install ConfigurationFirst as the
 * collection orderer, so these reads happen before other tests load System.Web.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using WelvaLix.WorkflowChannel;
using WelvaLix.EnterpriseVariables;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Enterprise.Tests.ConfigurationFirst", "Enterprise.Tests")]

namespace Enterprise.Tests
{
    /// <summary>
    /// EConfig's lookups in the test configuration file.
    /// </summary>
    public class ConfigurationTests
    {
        [Fact]
        public void GetVariable_resolves_the_machine_alias_then_the_plain_name_and_caches_it()
        {
            // The test checks only the strings EConfig returns for an alias-style key and for a
            // plain key; both come from the test configuration file.
            Assert.Equal("test region", EConfig.GetVariable("@Region@"));
            Assert.Equal("plain value", EConfig.GetVariable("Plain"));

            // The section's live collection is changed after the first read, and the second read
            // still gives the first value, so EConfig keeps what it resolved instead of reading
            // the section again.
            var variables = (NameValueCollection)ConfigurationManager.GetSection("ms.Environment/variables");
            Assert.Equal("first value", EConfig.GetVariable("Cached"));
            variables["Cached"] = "second value";
            Assert.Equal("first value", EConfig.GetVariable("Cached"));

            // A name found under neither form throws rather than returning null.
            Assert.Throws<ConfigurationErrorsException>(() => EConfig.GetVariable("NoSuchVariable"));
        }

        [Fact]
        public void GetConnectionString_takes_the_machine_alias_then_the_plain_name_then_the_default()
        {
            // VariablesDbConnection must equal the repository string the other tests use, so the
            // configuration file and Repository.ConnectionString have to be kept in step.
            Assert.Equal("Server=127.0.0.1;Database=Reports", EConfig.GetConnectionString("Reports"));
            Assert.Equal(Repository.ConnectionString, EConfig.GetConnectionString("VariablesDbConnection"));
            // The two-argument overload returns the given default where the one-argument form
            // throws.
            Assert.Equal("Server=fallback", EConfig.GetConnectionString("Unknown", "Server=fallback"));

            // The message is matched exactly, spacing included, so any change to EConfig's wording
            // breaks this assert.
            var error = Assert.Throws<ConfigurationErrorsException>(() => EConfig.GetConnectionString("Unknown"));
            Assert.Equal("Missing a connectionString 'Unknown' in the  'ms.Environment/dbConnections' config section", error.Message);
        }

        [Fact]
        public void A_custom_binding_names_the_workflow_transport_with_its_repository()
        {
            // Mono's CustomBinding(string) names a binding without reading the configuration.
            var bindings = (BindingsSection)ConfigurationManager.GetSection("system.serviceModel/bindings");
            // The binding is filled from the configuration's wfAgentBinding element, and the
            // assert then finds the transport element among its elements and checks that its
            // repository string came from the file.
            var binding = new CustomBinding();
            bindings.CustomBinding.Bindings["wfAgentBinding"].ApplyConfiguration(binding);

            Assert.Equal(Repository.ConnectionString, binding.Elements.Find<WorkflowTransportBindingElement>().RepositoryConnectionString);
        }
    }

    /// <summary>
    /// Runs ConfigurationTests first: under Mono, once System.Web is loaded, ConfigurationManager
    /// no longer reads the application's configuration file.
    /// </summary>
    public class ConfigurationFirst : ITestCollectionOrderer
    {
        /// <summary>
        /// Collections whose display name ends with ConfigurationTests' full name get key 0 and
        /// sort first; because OrderBy is stable, all the others keep their relative order after
        /// it.
        /// </summary>
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName.EndsWith(typeof(ConfigurationTests).FullName) ? 0 : 1);
        }
    }
}
