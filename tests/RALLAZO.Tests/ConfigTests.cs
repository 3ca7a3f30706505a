/*
 * Checks the helpers that read and rewrite the application's config file: Database's
 * connection-string getters and updaters, and Web's updaters for connection strings and SOAP
 * endpoint addresses. Every test runs inside WithExeConfig. It injects a connectionStrings section
 * (a plain SQL entry named main and an Entity Framework entry named ef) and a client endpoint
 * named PostCode into the test host's exe config, then reloads the configuration. In finally it
 * writes back the file's original text and reloads again. The tests share one file and rely on
 * that restore.
 */
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Windows.Forms;
using Xunit;

namespace RALLAZO.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// An Entity Framework connection string whose inner provider string is wrapped in
        /// &amp;quot;, as it is stored inside an XML attribute. The ef test expects .\SQLEXPRESS to
        /// be taken from it as the data source.
        /// </summary>
        const string Ef = "metadata=res://*/M.csdl;provider=System.Data.SqlClient;provider connection string=&quot;data source=.\\SQLEXPRESS;initial catalog=Shop;integrated security=True&quot;";

        // Under Mono the test host's exe config is RALLAZO.Tests.dll.config (setting APP_CONFIG_FILE
        // has no effect), so the test adds its sections to that file and puts the file back afterwards.
        static void WithExeConfig(Action<string> test)
        {
            // The path comes from the configuration system itself, so the edited file is the one
            // ConfigurationManager reads.
            string path = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            string original = File.ReadAllText(path);
            try
            {
                // The sections are inserted right after the opening <configuration> tag by a plain
                // string replace, so the file must contain exactly that tag.
                File.WriteAllText(path, original.Replace("<configuration>", "<configuration><connectionStrings>" +
                    "<add name=\"main\" connectionString=\"Data Source=old;Initial Catalog=A\" providerName=\"System.Data.SqlClient\" />" +
                    "<add name=\"ef\" connectionString=\"" + Ef + "\" providerName=\"System.Data.EntityClient\" />" +
                    "</connectionStrings><system.serviceModel><client>" +
                    "<endpoint name=\"PostCode\" address=\"http://127.0.0.1:1/old\" binding=\"basicHttpBinding\" contract=\"PostCodeServiceReference.IPostCode\" />" +
                    "</client></system.serviceModel>"));
                // Without this reload, ConfigurationManager would not see the injected sections.
                Reload();
                test(path);
            }
            finally
            {
                File.WriteAllText(path, original);
                Reload();
            }
        }

        // Mono's RefreshSection keeps the sections it has read, and System.Web puts its own config
        // system in place once used, so a fresh client config system reads the file again.
        static void Reload()
        {
            // Swaps the private static configSystem field for a new instance of the internal
            // ClientConfigurationSystem, created through its non-public constructor. This depends
            // on those internal names existing.
            typeof(ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true));
        }

        [Fact]
        public void UpdateConnectionString_WritesExeConfig_AndGetConnectionStringReadsIt()
        {
            WithExeConfig(path =>
            {
                Assert.Equal("Data Source=old;Initial Catalog=A", Database.GetConnectionString("main"));
                bool changed;
                // The value is written through a Database instance and then read back from both
                // the raw file and GetConnectionString. It must therefore reach the file and the
                // reloaded configuration.
                using (var db = new Database())
                    changed = db.UpdateConnectionString("Data Source=new;Initial Catalog=B", "main");
                Assert.Contains("Data Source=new;Initial Catalog=B", File.ReadAllText(path));
                Assert.Equal("Data Source=new;Initial Catalog=B", Database.GetConnectionString("main"));
                // The result is false when the value changed and true when it was already set.
                Assert.False(changed);
                using (var db = new Database())
                    Assert.True(db.UpdateConnectionString("Data Source=new;Initial Catalog=B", "main"));
            });
        }

        [Fact]
        public void UpdateConnectionStringAndRestart_UnchangedValue_KeepsRunningAndPutsTextBack()
        {
            WithExeConfig(path =>
            {
                var label = new Label { Text = "ready" };
                // Passes the value that is already stored. The label's text is expected to stay as
                // it was, and the test process keeps running.
                Database.UpdateConnectionStringAndRestart("Data Source=old;Initial Catalog=A", "main", label);
                Assert.Equal("ready", label.Text);
            });
        }

        [Fact]
        public void GetDataSourceOfConnectionString_DataSourceOrMissingMessage()
        {
            WithExeConfig(path =>
            {
                Assert.Equal(@".\SQLEXPRESS", Database.GetDataSourceOfConnectionString("ef"));
                // An unknown name gives this fixed message string instead of an exception.
                Assert.Equal("(RALLAZO)Fatal error: Missing connection string config file", Database.GetDataSourceOfConnectionString("nothing"));
            });
        }

        [Fact]
        public void WebUpdateConString_SavesGivenConfig_UnknownNameThrows()
        {
            WithExeConfig(path =>
            {
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // UpdateConString saves the Configuration object it is given, and
                // GetConnectionString sees the new value afterwards.
                Web.UpdateConString(config, "main", "Data Source=web");
                Assert.Equal("Data Source=web", Database.GetConnectionString("main"));
                // A name with no entry ends in a NullReferenceException.
                Assert.Throws<NullReferenceException>(() => Web.UpdateConString(config, "nothing", "x"));
            });
        }

        [Fact]
        public void WebUpdateSoapAddress_RewritesNamedEndpoint_TrueOnlyWhenChanged()
        {
            WithExeConfig(path =>
            {
                // The endpoint is built in code but carries the config's endpoint name. That name
                // is what ties it to the entry rewritten in the file.
                var endpoint = new ServiceEndpoint(ContractDescription.GetContract(typeof(PostCodeServiceReference.IPostCode)),
                    new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:1/old")) { Name = "PostCode" };
                // The result is true only when the address changes. The same address again gives
                // false. An endpoint name missing from the config gives false and leaves the file
                // untouched.
                Assert.True(Web.UpdateSoapAddress(endpoint, "http://127.0.0.1:2/new"));
                Assert.Contains("http://127.0.0.1:2/new", File.ReadAllText(path));
                Assert.False(Web.UpdateSoapAddress(endpoint, "http://127.0.0.1:2/new"));
                endpoint.Name = "Other";
                Assert.False(Web.UpdateSoapAddress(endpoint, "http://127.0.0.1:3/x"));
                Assert.DoesNotContain("127.0.0.1:3", File.ReadAllText(path));
            });
        }
    }
}
