using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RALLAZO
{
    public class Json
    {
        /// <summary>
        /// True only for text that parses as a JSON object or array.
        /// </summary>
        public static bool IsJson(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;
            try
            {
                JTokenType type = JToken.Parse(text).Type;
                return type == JTokenType.Object || type == JTokenType.Array;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }
    }
}
