/*
 * Tests the web helpers without outside services: an HTML alert writer, header helpers on
 * HttpClient, a REST response class run against an in-process HttpListener, and WCF SOAP clients
 * and contracts pointed at a loopback ServiceHost. In each REST test, one Http server's Reply and
 * Status fields set the next answer, and its Seen, Body and Auth fields record the last request.
 * The SOAP server keeps the last action and body in static fields, which relies on the
 * assembly-wide setting that turns off test parallelization.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using RALLAZO.PostCodeServiceReference;
using RALLAZO.ServiceReferenceSendSms;
using Xunit;
using R = RALLAZO.Web.ServerResponse<RALLAZO.Tests.WebTests.Item>;

namespace RALLAZO.Tests
{
    public class WebTests
    {
        [Fact]
        public void WebMessageBox_WritesEscapedAlert()
        {
            var writer = new StringWriter();
            var response = new HttpResponse(writer);
            new Web().WebMessageBox("it's \"done\"\r\nnext</script>", response);
            response.Flush();
            string html = writer.ToString();
            Assert.StartsWith("<script", html);
            Assert.EndsWith("');</script>", html);
            // Cuts out the JavaScript string literal between alert(' and the closing ');</script>,
            // so the checks look only at the escaped message.
            int start = html.IndexOf("alert('") + 7;
            string literal = html.Substring(start, html.Length - start - "');</script>".Length);
            Assert.DoesNotContain("\n", literal);
            Assert.DoesNotContain("\r", literal);
            Assert.DoesNotContain("</", literal);
            Assert.Contains("next", literal);
            // Each quote or apostrophe left in the literal must follow a backslash, so the input's
            // own quotes cannot end the alert string.
            for (int i = 0; i < literal.Length; i++)
                if (literal[i] == '\'' || literal[i] == '"') Assert.Equal('\\', literal[i - 1]);
        }

        [Fact]
        public void RestHeaders_AreAddedToClient()
        {
            var client = new HttpClient();
            // The credentials include a non-ASCII letter, and decoding the header parameter as
            // UTF-8 shows the helper encodes them as UTF-8 before Base64.
            Web.AddBasicAuthToRestHeader(client, "ali:päss");
            Web.AddAuthTokenToRestHeader(client, "t0k");
            Web.AddToRestHeader(client, "X-App", "rallazo");
            // The Host header keeps the port exactly as given.
            Web.AddHostToRestHeader(client, "example.org:8080");
            var h = client.DefaultRequestHeaders;
            Assert.Equal("Basic", h.Authorization.Scheme);
            Assert.Equal("ali:päss", Encoding.UTF8.GetString(Convert.FromBase64String(h.Authorization.Parameter)));
            Assert.Equal("t0k", h.GetValues("AuthToken").Single());
            Assert.Equal("rallazo", h.GetValues("X-App").Single());
            Assert.Equal("example.org:8080", h.Host);
        }

        public class Item { public string Name { get; set; } }

        /// <summary>
        /// Binds the generic response base to Item and points it at the test server through Base.
        /// RequestServer maps the method enum to the base class's verb helpers, and any value other
        /// than POST, PUT or DELETE falls through to GET.
        /// </summary>
        public class ItemResponse : R
        {
            public string Base, Auth;
            /// <summary>
            /// Reports this subclass as the model type; the setter ignores assignments.
            /// </summary>
            protected override Type ModelType { get => typeof(ItemResponse); set { } }
            protected override string base_address { get => Base; set => Base = value; }
            protected override string basic_auth_header_keyvalue { get => Auth; set => Auth = value; }
            public override Task RequestServer<T>(T method, object body, string url_load = null)
            {
                // T is unconstrained, so the value is boxed and then unboxed to read it as
                // HttpMethodEnum; passing a value of another type throws InvalidCastException.
                switch ((Web.HttpMethodEnum)(object)method)
                {
                    case Web.HttpMethodEnum.POST: return PostAsync(url_load, body);
                    case Web.HttpMethodEnum.PUT: return PutAsync(url_load, body);
                    case Web.HttpMethodEnum.DELETE: return DeleteAsync(url_load, body);
                    default: return GetAsync(url_load);
                }
            }
        }

        sealed class Http : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
            public string Seen, Body, Auth, Reply = "{}";
            public int Status = 200;
            public Http()
            {
                listener.Prefixes.Add(Url);
                listener.Start();
                // The background thread answers one request at a time until Dispose closes the
                // listener. GetContext then throws and the catch ends the loop. As a background
                // thread, it does not keep the process alive.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var c = listener.GetContext();
                            // The request is recorded before the reply is written, so once the
                            // client's awaited call returns, these fields describe that request.
                            Seen = c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath;
                            Auth = c.Request.Headers["Authorization"];
                            Body = new StreamReader(c.Request.InputStream).ReadToEnd();
                            c.Response.StatusCode = Status;
                            var bytes = Encoding.UTF8.GetBytes(Reply);
                            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            c.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }
            public void Dispose() => listener.Close();
        }

        /// <summary>
        /// Port 0 makes the OS assign a free port, which is read from the bound endpoint before the
        /// listener is stopped so the caller can bind it.
        /// </summary>
        static int FreePort()
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int port = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return port;
        }

        [Fact]
        public void ServerResponse_FillsModelAndSendsEachVerb()
        {
            using (var s = new Http())
            {
                // One JSON body fills every field the response exposes; the asserts after the GET
                // show that Model and the paging and error fields are read from it.
                s.Reply = "{\"Model\":{\"Name\":\"pen\"},\"ItemsCount\":7,\"PageCount\":2,\"ErrorMessage\":\"none\"}";
                var r = new ItemResponse { Base = s.Url, Auth = "ali:pw" };
                r.RequestServer(Web.HttpMethodEnum.GET, null, "items").Wait();
                Assert.Equal("GET /items", s.Seen);
                // Basic auth is the UTF-8 bytes of user:password in Base64, sent on each call
                // while Auth is set.
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ali:pw")), s.Auth);
                Assert.Equal(HttpStatusCode.OK, r.StatusCode);
                Assert.Equal("pen", r.Model.Name);
                Assert.Equal(7, r.ItemsCount);
                Assert.Equal(2, r.PageCount);
                Assert.Equal("none", r.ErrorMessage);
                r.RequestServer(Web.HttpMethodEnum.POST, new Item { Name = "cup" }, "items").Wait();
                Assert.Equal("POST /items", s.Seen);
                Assert.Contains("\"cup\"", s.Body);
                r.RequestServer(Web.HttpMethodEnum.PUT, new Item { Name = "mug" }, "items").Wait();
                Assert.Equal("PUT /items", s.Seen);
                Assert.Contains("\"mug\"", s.Body);
                // Clearing Auth drops the Authorization header, and the DELETE argument 5 is
                // appended to the path as /items/5.
                r.Auth = null;
                r.RequestServer(Web.HttpMethodEnum.DELETE, 5, "items").Wait();
                Assert.Equal("DELETE /items/5", s.Seen);
                Assert.Null(s.Auth);
            }
        }

        /// <summary>
        /// Sets the next status and reply, makes one GET on a fresh response without auth, and
        /// returns whatever it throws. GetAwaiter().GetResult() rethrows the original exception
        /// instead of wrapping it in an AggregateException.
        /// </summary>
        static Exception Fail(Http s, int status, string reply)
        {
            s.Status = status;
            s.Reply = reply;
            return Record.Exception(() => new ItemResponse { Base = s.Url }.RequestServer(Web.HttpMethodEnum.GET, null, "x").GetAwaiter().GetResult());
        }

        [Fact]
        public void ServerResponse_MapsStatusCodesToExceptions()
        {
            using (var s = new Http())
            {
                const string error = "{\"ErrorMessage\":\"bad\",\"ErrorDetail\":\"why\",\"ErrorCode\":7,\"ErrorData\":\"d\"}";
                // Status 400 gives AlarmException, with ErrorMessage as its message and
                // ErrorDetail as the inner message. Status 412 gives PreconditionException, which
                // chains ErrorCode and then ErrorData as inner exceptions.
                var alarm = Assert.IsType<R.AlarmException>(Fail(s, 400, error));
                Assert.Equal("bad", alarm.Message);
                Assert.Equal("why", alarm.InnerException.Message);
                var pre = Assert.IsType<R.PreconditionException>(Fail(s, 412, error));
                Assert.Equal("bad", pre.Message);
                Assert.Equal("7", pre.InnerException.Message);
                Assert.Equal("d", pre.InnerException.InnerException.Message);
                // With no ErrorMessage, the status name becomes the message, as for 401 and 404. A
                // reply that is not JSON gives the status name with a "Request Not Deserialized"
                // inner exception.
                Assert.Equal("Unauthorized", Assert.IsType<R.AccessException>(Fail(s, 401, "{}")).Message);
                Assert.Equal("bad", Assert.IsType<R.AccessException>(Fail(s, 403, error)).Message);
                Assert.Equal("NotFound", Assert.IsType<R.HttpException>(Fail(s, 404, "{}")).Message);
                var broken = Assert.IsType<R.HttpException>(Fail(s, 500, "<html>oops"));
                Assert.Equal("InternalServerError", broken.Message);
                Assert.Equal("Request Not Deserialized", broken.InnerException.Message);
            }
        }

        [ServiceContract]
        public interface IAnySoap
        {
            /// <summary>
            /// Action and ReplyAction of "*" let this one operation accept any SOAP action, so a
            /// single host serves every contract tested below.
            /// </summary>
            [OperationContract(Action = "*", ReplyAction = "*")]
            Message Handle(Message request);
        }

        /// <summary>Loopback SOAP server: keeps the action and body it got, answers with Reply.</summary>
        public class AnySoap : IAnySoap
        {
            public static string Action, Reply;
            public static XElement Body;
            public Message Handle(Message request)
            {
                Action = request.Headers.Action;
                Body = XElement.Parse(request.GetReaderAtBodyContents().ReadOuterXml());
                // The reply action is the request action plus "Response", and the body is Reply
                // parsed as XML.
                return Message.CreateMessage(request.Version, Action + "Response", XmlReader.Create(new StringReader(Reply)));
            }
        }

        static ServiceHost Soap(string reply, out string url)
        {
            // The reply is one empty element in the tempuri namespace named after the response
            // wrapper the client expects.
            AnySoap.Reply = "<" + reply + " xmlns='http://tempuri.org/'/>";
            url = "http://127.0.0.1:" + FreePort() + "/svc";
            var host = new ServiceHost(typeof(AnySoap));
            host.AddServiceEndpoint(typeof(IAnySoap), new BasicHttpBinding(), url);
            host.Open();
            return host;
        }

        static void AssertCall(string action, string wrapper, params string[] args)
        {
            Assert.Equal(action, AnySoap.Action);
            Assert.Equal(XName.Get(wrapper, "http://tempuri.org/"), AnySoap.Body.Name);
            // Compares the body's children in order as name=value pairs, which checks both the
            // argument order and the contract's parameter names.
            Assert.Equal(args, AnySoap.Body.Elements().Select(e => e.Name.LocalName + "=" + e.Value));
        }

        public class PostCodeClient : ClientBase<IPostCode>
        {
            public PostCodeClient(Binding binding, EndpointAddress address) : base(binding, address) { }
            /// <summary>
            /// Only the third argument carries the postcode; the test later reads it as the body's
            /// third element.
            /// </summary>
            public StringResult Find(string postcode) => Channel.GetAddressStringByPostCode("u", "h", postcode, "r", "n", "c");
        }

        [Fact]
        public void SoapClient_SettingsAndCreation()
        {
            // The client is created against an address with nothing listening, because these
            // settings are checked without making a call.
            var client = Web.CreateWcfClient<PostCodeClient>("http://127.0.0.1:1/none");
            Assert.Equal("http://127.0.0.1:1/none", Web.GetSoapAddress(client));
            Web.SetSoapMessageSize(client, 4096);
            Web.SetSoapTimeOut(client, TimeSpan.FromSeconds(9));
            // With null as the last argument, the binding stays as it is and only the username and
            // password are set. With 1 and an https address, the binding is replaced by one using
            // Transport security and Basic credentials.
            Web.AddBasicAuthToSoapHeader(client, "ali", "pw", null);
            var binding = Assert.IsType<BasicHttpBinding>(client.Endpoint.Binding);
            Assert.Equal(4096, binding.MaxReceivedMessageSize);
            Assert.Equal(TimeSpan.FromSeconds(9), binding.SendTimeout);
            Assert.Equal(TimeSpan.FromSeconds(9), binding.ReceiveTimeout);
            Assert.Equal("ali", client.ClientCredentials.UserName.UserName);
            Assert.Equal("pw", client.ClientCredentials.UserName.Password);

            var basic = Web.CreateWcfClient<PostCodeClient>("https://127.0.0.1:1/none");
            Web.SetSoapMessageSize(basic, 4096);
            Web.AddBasicAuthToSoapHeader(basic, "ali", "pw", 1);
            var swapped = (BasicHttpBinding)basic.Endpoint.Binding;
            Assert.Equal(BasicHttpSecurityMode.Transport, swapped.Security.Mode);
            Assert.Equal(HttpClientCredentialType.Basic, swapped.Security.Transport.ClientCredentialType);
            // The swap replaces the binding, so the 4096 set just before it is back to the default
            // size.
            Assert.Equal(new BasicHttpBinding().MaxReceivedMessageSize, swapped.MaxReceivedMessageSize);

            using (Soap("GetAddressStringByPostCodeResponse", out string url))
            {
                // Moving the address keeps the binding and credentials set above, and the call
                // below then reaches the loopback host.
                Web.UpdateSoapAddress(client, url);
                Assert.Equal(url, Web.GetSoapAddress(client));
                client.Find("1234567890");
                Assert.Equal("1234567890", AnySoap.Body.Elements().ElementAt(2).Value);
            }
        }

        [Fact]
        public void SoapContracts_CallsReachLoopbackServer()
        {
            using (Soap("SendSimpleSMS2Response", out string url))
            {
                // Channels are built directly from the generated contracts, so the action and
                // element names checked below are the contracts' own.
                var sms = new ChannelFactory<SendSoap>(new BasicHttpBinding(), url).CreateChannel();
                sms.SendSimpleSMS2("u", "p", "0912", "3000", "hi", true);
                // isflash is sent as lower-case "true", the XML Schema form of a boolean.
                AssertCall("http://tempuri.org/SendSimpleSMS2", "SendSimpleSMS2",
                    "username=u", "password=p", "to=0912", "from=3000", "text=hi", "isflash=true");
            }
            using (Soap("GetPostCodeByAddressResponse", out string url))
            {
                new ChannelFactory<IPostCode>(new BasicHttpBinding(), url).CreateChannel().GetPostCodeByAddress("u", "h", "Main St 5", "r", "n", "c");
                AssertCall("http://tempuri.org/IPostCode/GetPostCodeByAddress", "GetPostCodeByAddress",
                    "username=u", "messageHash=h", "address=Main St 5", "regionCode=r", "nodeCode=n", "clientName=c");
            }
        }
    }
}
