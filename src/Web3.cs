/*
 * Static helpers that adjust WCF clients and the application's configuration file, and add headers
 * to HttpClient requests. The SOAP helpers change a live client's endpoint address, message size
 * limit, timeouts or security binding. Others rewrite a named client endpoint or connection string
 * in the exe configuration and save it. The REST helpers add headers to a client's
 * DefaultRequestHeaders; ServerResponse.Client uses AddBasicAuthToRestHeader when its basic-auth
 * value is set.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Net;
using System.Web;
using System.Configuration;
using System.ServiceModel;

namespace RALLAZO
{
    public partial class Web
    {
               
        public static void UpdateSoapAddress<TChannel>(ClientBase<TChannel> ser_, string svc_address) where TChannel : class
        {

            // Changes the address only on this client's channel factory, not in the configuration
            // file.
            ser_.ChannelFactory.Endpoint.Address = new EndpointAddress(svc_address);
            ser_.ChannelFactory.CreateChannel();

        }
        /// <summary>
        /// Rewrites every client endpoint in the exe config whose name matches and saves the file
        /// even when none matched; the result is true only when the last match's stored AbsoluteUri
        /// differed from new_address.
        /// </summary>
        public static bool UpdateSoapAddress(System.ServiceModel.Description.ServiceEndpoint endpoint, string new_address)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            System.ServiceModel.Configuration.ServiceModelSectionGroup group =
            System.ServiceModel.Configuration.ServiceModelSectionGroup.GetSectionGroup(config);

            System.ServiceModel.Configuration.ClientSection clientSection = group.Client;
            bool found = false;
            foreach (System.ServiceModel.Configuration.ChannelEndpointElement item in clientSection.Endpoints)
            {
                if (item.Name == endpoint.Name)
                {
                    found = item.Address.AbsoluteUri != new_address;
                    item.Address = new Uri(new_address);
                }
            }
            config.Save();
            if (found)
            {
                return true;
            }
            return false;
        }
        public static string GetSoapAddress<TChannel>(ClientBase<TChannel> ser_) where TChannel : class
        {
            return ser_.ChannelFactory.Endpoint.Address.Uri.AbsoluteUri;
        }

        public static string GetSoapAddress(System.ServiceModel.Description.ServiceEndpoint endpoint)
        {
            // ToString may show unescaped characters where the generic overload's AbsoluteUri
            // keeps them escaped.
            return endpoint.Address.Uri.ToString();
        }
        public static void UpdateConString(Configuration config, string con_str_name, String new_con_str)
        {
            ConnectionStringsSection connStrSection = config.GetSection("connectionStrings") as ConnectionStringsSection;

            // Nothing is saved when the config has no connectionStrings section; con_str_name is
            // expected to exist in it.
            if (connStrSection != null)
            {
                // Modify Edit
                connStrSection.ConnectionStrings[con_str_name].
                   ConnectionString = new_con_str;

                // Save configuration
                config.Save();
            }

        }
        public static void SetSoapMessageSize<TChannel>(ClientBase<TChannel> ser_, int received_Size = int.MaxValue) where TChannel : class
        {
            // dynamic reaches MaxReceivedMessageSize, which the base Binding type lacks; a binding
            // without that property fails at run time.
            dynamic bind = ser_.Endpoint.Binding;

            bind.MaxReceivedMessageSize = received_Size;
            System.ServiceModel.Description.ServiceEndpoint sp = ser_.Endpoint;
            sp.Binding = bind;
        }
        public static void SetSoapTimeOut<TChannel>(ClientBase<TChannel> ser_, TimeSpan time) where TChannel : class
        {
            dynamic bind = ser_.Endpoint.Binding;

            bind.SendTimeout = time;
            bind.ReceiveTimeout = time;
            System.ServiceModel.Description.ServiceEndpoint sp = ser_.Endpoint;
            sp.Binding = bind;

        }

        public static void AddBasicAuthToSoapHeader<TChannel>(ClientBase<TChannel> soap_client, string username, string password, int? secure_type) where TChannel : class
        {
            soap_client.ClientCredentials.UserName.UserName = username;
            soap_client.ClientCredentials.UserName.Password = password;
            // The new binding copies only the name and namespace, so size limits or timeouts set
            // earlier by SetSoapMessageSize or SetSoapTimeOut are lost when it replaces the old
            // one; call those afterward.
            BasicHttpBinding _Binding = new BasicHttpBinding()
            {
                Name = soap_client.Endpoint.Binding.Name,
                Namespace = soap_client.Endpoint.Binding.Namespace
            };
            // When secure_type is null, the credentials are still set but the endpoint binding is
            // left unchanged.
            if (secure_type.HasValue)
            {

                // Inside this branch secure_type always has a value, so the ?? 0 never applies;
                // values other than 0, 1 or 2 still install the new binding with its default
                // security.
                switch (secure_type ?? 0)
                {

                    default:
                        break;
                    case 0:
                        // Transport security with the user name and password sent as message
                        // credentials.
                        _Binding.Security.Mode = BasicHttpSecurityMode.TransportWithMessageCredential;
                        _Binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
                        _Binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                        _Binding.Security.Transport.Realm = "";
                        _Binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
                        _Binding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
                        break;
                    case 1:
                        // Transport security with the credentials sent as HTTP Basic
                        // authentication.
                        _Binding.Security.Mode = BasicHttpSecurityMode.Transport;
                        _Binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                        break;
                    case 2:
                        _Binding.Security.Mode = BasicHttpSecurityMode.TransportWithMessageCredential;
                        break;
                }

                soap_client.Endpoint.Binding = _Binding;
            }

        }

        public static T CreateWcfClient<T>(string url)
        {
            var address = new EndpointAddress(url);
            var binding = new BasicHttpBinding();
            // Hands a default BasicHttpBinding and the address, in that order, to
            // ClassManagement.CreateInstance.
            var proxy = ClassManagement.CreateInstance<T>(new object[] { binding, address });
            return proxy;
        }
        public enum HttpMethodEnum
        {
            GET,
            POST,
            PUT,
            DELETE
        }
        public static void AddBasicAuthToRestHeader(HttpClient client, string keyvalue)
        {
            // keyvalue is encoded as given, e.g. "user:pass" becomes the header "Basic
            // dXNlcjpwYXNz".
            var authValue = Encoding.UTF8.GetBytes(keyvalue);
            string auth = "Basic " + Convert.ToBase64String(authValue);
            client.DefaultRequestHeaders.Add("Authorization", auth);
        }
        public static void AddToRestHeader(HttpClient client, string key, string value)
        {
            // Adds to DefaultRequestHeaders, so every later request from this client carries the
            // header.
            client.DefaultRequestHeaders.Add(key, value);
        }
        public static void AddAuthTokenToRestHeader(HttpClient client, string token)
        {
            AddToRestHeader(client, "AuthToken", token);
        }
        public static void AddHostToRestHeader(HttpClient client, string host)
        {
            AddToRestHeader(client, "Host", host);
        }

    }
}
