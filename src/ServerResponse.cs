/*
 * Wraps an HTTP call to a JSON service in a base class whose subclasses supply the base address,
 * an optional basic-auth value and the concrete envelope type. GetAsync, PostAsync, PutAsync and
 * DeleteAsync each send through a newly built client, store the reply in Response, then call
 * ConvertResponse. That method records the status and copies error and paging fields from the body
 * into this instance. For status OK it also sets Model; any other status becomes one of the nested
 * exceptions, carrying the server's error text.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
namespace RALLAZO
{
    public partial class Web
    {
        public abstract class ServerResponse<TModel>
        {
            /// <summary>
            /// Set by each verb method just before ConvertResponse reads it, so it holds only the
            /// most recent reply.
            /// </summary>
            private HttpResponseMessage Response { get; set; }
            public HttpStatusCode StatusCode { get; set; }
            public int? ErrorCode { get; set; }
            public string ErrorMessage { get; set; }
            public string ErrorDetail { get; set; }
            public string ErrorData { get; set; }
            public TModel Model { get; set; }

            /// <summary>
            /// PageSize and PageNumber are not filled from the reply here; RequestDeserializator
            /// copies only ItemsCount and PageCount.
            /// </summary>
            public int PageSize { get; set; }
            public int PageNumber { get; set; }
            public int ItemsCount { get; set; }
            public int PageCount { get; set; }

            [Serializable]
            public class ErrorException : Exception
            {
                public ErrorException(string message) : base(message) { }
            }

            [Serializable]
            public class AccessException : Exception
            {
                public AccessException(string message, string detail) : base(message, new Exception(detail)) { }
            }
            
            [Serializable]
            public class HttpException : Exception
            {
                public HttpException(string message, string detail) : base(message, new Exception(detail)) { }
            }

            [Serializable]
            public class PreconditionException : Exception
            {
                /// <summary>
                /// The chain nests as message, then an inner exception holding the code, then one
                /// holding the data; the code is null when the reply had no ErrorCode.
                /// </summary>
                public PreconditionException(string code,string message, string data) : base(message, new Exception(code, new Exception(data))) { }
            }

            [Serializable]
            public class AlarmException : Exception
            {
                public AlarmException(string message, string detail) : base(message, new Exception(detail)) { }
            }

            /// <summary>
            /// Must name a type deriving from ServerResponse&lt;TModel&gt;, since both
            /// deserializers cast the parsed object to it.
            /// </summary>
            protected abstract Type ModelType { get; set; }
            protected abstract String base_address { get; set; }
            protected abstract String basic_auth_header_keyvalue { get; set; }

            public abstract Task RequestServer<T>(T url, object body, string url_load = null);
            /// <summary>
            /// A new client is built on every access, with BaseAddress from base_address and an
            /// Authorization header added only when basic_auth_header_keyvalue has non-blank text.
            /// </summary>
            protected virtual HttpClient Client
            {
                get
                {
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(base_address);
                    if (!string.IsNullOrWhiteSpace(basic_auth_header_keyvalue))
                        AddBasicAuthToRestHeader(client, basic_auth_header_keyvalue);
                    return client;
                }
            }

            protected TModel ModelDeserializator(string result)
            {
                // The body is parsed as the whole envelope type and only its Model member is kept.
                TModel row = ((ServerResponse<TModel>)JsonConvert.DeserializeObject(result, ModelType)).Model;
                return row;
            }
            protected void RequestDeserializator(string result)
            {
                // A parse error is caught and reported only through ErrorDetail, so
                // ConvertResponse still goes on to its status check.
                try
                {
                    ServerResponse<TModel> _result = (ServerResponse<TModel>)JsonConvert.DeserializeObject(result, ModelType);

                    // A null result leaves the values from any earlier reply on this instance in
                    // place.
                    if (_result != null)
                    {
                        ErrorCode = _result.ErrorCode;
                        ErrorMessage = _result.ErrorMessage;
                        ErrorDetail = _result.ErrorDetail;
                        ErrorData = _result.ErrorData;
                        ItemsCount = _result.ItemsCount;
                        PageCount = _result.PageCount;
                    }
                }
                catch (Exception)
                {
                    ErrorDetail = "Request Not Deserialized";
                }
            }

            private void ConvertResponse()
            {
                StatusCode = Response.StatusCode;
                string result = Response.Content.ReadAsStringAsync().Result;

                // Runs before the status check so the exceptions below can carry the server's
                // ErrorMessage, ErrorDetail, ErrorCode and ErrorData.
                RequestDeserializator(result);
                // Only 200 counts as success; other 2xx codes such as 201 reach the default branch
                // and throw HttpException, and 204 throws AlarmException.
                if (StatusCode == HttpStatusCode.OK)
                {
                    Model = ModelDeserializator(result);
                }
                else
                {
                    switch (StatusCode)
                    {
                        case HttpStatusCode.NoContent:
                        case HttpStatusCode.BadRequest:
                        case HttpStatusCode.ExpectationFailed:
                        case HttpStatusCode.Conflict:
                            throw new AlarmException(ErrorMessage, ErrorDetail);

                        case HttpStatusCode.PreconditionFailed:
                            throw new PreconditionException(ErrorCode?.ToString(), ErrorMessage, ErrorData);

                        case HttpStatusCode.Unauthorized:
                        case HttpStatusCode.Forbidden:
                            // Falls back to the status name when the body gave no message, e.g. a
                            // 401 with an empty ErrorMessage yields the message "Unauthorized".
                            throw new AccessException(string.IsNullOrWhiteSpace(ErrorMessage) ? StatusCode.ToString() : ErrorMessage, ErrorDetail);

                        // These cases share the default branch, so any status not handled above,
                        // e.g. 418, also throws HttpException.
                        case HttpStatusCode.NotFound:
                        case HttpStatusCode.MethodNotAllowed:
                        case HttpStatusCode.PaymentRequired:
                        case HttpStatusCode.NonAuthoritativeInformation:
                        case HttpStatusCode.NotAcceptable:
                        case HttpStatusCode.ProxyAuthenticationRequired:
                        case HttpStatusCode.RequestTimeout:
                        case HttpStatusCode.Gone:
                        case HttpStatusCode.LengthRequired:
                        case HttpStatusCode.InternalServerError:
                        case HttpStatusCode.BadGateway:
                        case HttpStatusCode.ServiceUnavailable:
                        case HttpStatusCode.GatewayTimeout:
                        default:
                            throw new HttpException(string.IsNullOrWhiteSpace(ErrorMessage) ? StatusCode.ToString() : ErrorMessage, ErrorDetail);
                    }
                }
            }

            protected async Task GetAsync(string url)
            {
                Response = await Client.GetAsync(url);
                ConvertResponse();
            }
            protected async Task PostAsync(string url, object body)
            {
                Response = await Client.PostAsJsonAsync(url, body);
                ConvertResponse();
            }
            protected async Task PutAsync(string url, object body)
            {
                Response = await Client.PutAsJsonAsync(url, body);
                ConvertResponse();
            }
            protected async Task DeleteAsync(string url, object id)
            {
                // The id is appended as a path segment: url "api/items" and id 5 give
                // "api/items/5".
                Response = await Client.DeleteAsync(string.Format("{0}/{1}", url, id));
                ConvertResponse();
            }          
        }
    }
}
