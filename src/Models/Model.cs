/*
 * Under OptIn, Json.NET writes only members marked JsonProperty, and this class has none.
 */
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace BIMLib.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Model
    {
        public Model()
        {
        }
    }
}
