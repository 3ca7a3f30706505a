/*
 * Writes a browser alert box into an ASP.NET page response.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Web;
using System.ServiceModel;

namespace RALLAZO
{
    public partial class Web
    {
        public void WebMessageBox(string message, HttpResponse response)
        {

            string script = "<script type=\"text/javascript\" language=\"javascript\">";
            // Encoding escapes quotes and line breaks so the message stays inside the
            // single-quoted literal.
            script += "alert('" + HttpUtility.JavaScriptStringEncode(message) + "');";
            script += "</script>";
            response.Write(script);
        }
    }
}
