/*
 * Wraps rows for the dataset rows endpoint, which takes {"rows":[...]}: the given object, usually
 * a list of row objects, is serialized under "rows" with the given serializer, so a converter
 * registered on it (see SerializeWithJsonConverter.cs) shapes the rows.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace PowerBIExtensionMethods
{
    static class JSONBuilder
    {
        /// <summary>
        /// Example: a list of two rows gives {"rows":[{...},{...}]}; an empty list gives {"rows":[]}.
        /// </summary>
        internal static string ToJson(object obj, JavaScriptSerializer jsonSerializer)
        {
            return jsonSerializer.Serialize(new Dictionary<string, object> { { "rows", obj } });
        }
    }
}
