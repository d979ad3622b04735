using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    /// <summary>
    /// Writes a product without its AdditionalInfo (texts, links and policies), so the session
    /// start event carries only the products' identities and selections.
    /// </summary>
    public class ProducAdditionalInfoTrimmer : JsonConverter
    {
        private const string AdditionalInfoPropertyName = "AdditionalInfo";

        public override bool CanRead
        {
            get
            {
                return false;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Product).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject product = JObject.FromObject(value);
            product.Remove(AdditionalInfoPropertyName);
            product.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
