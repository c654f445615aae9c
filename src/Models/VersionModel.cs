/*
 * Maps the JSON version document read from both the server and the local version.json: an error
 * flag, a description, and an array of results, each with an id, a date and a version string. The
 * shared serializer settings ignore $-prefixed metadata and leave date handling to the ISO
 * converter, which treats times without a zone as UTC. ParseStringConverter turns the id, sent as
 * a quoted string, into a long.
 */
namespace EltaNia.Models
{
    using Newtonsoft.Json;
    using System;
    using System.Globalization;

    public partial class Version
    {
        [JsonProperty("error")]
        public bool Error { get; set; }

        [JsonProperty("result")]
        public Result[] Result { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    public partial class Result
    {
        [JsonProperty("id")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Id { get; set; }

        [JsonProperty("date")]
        public DateTimeOffset Date { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }
    }

    public partial class Version
    {
        /// <summary>
        /// FromJson applies Converter.Settings, whereas callers using plain
        /// JsonConvert.DeserializeObject still get the attribute converter on Id but not these
        /// settings.
        /// </summary>
        public static Version FromJson(string json) => JsonConvert.DeserializeObject<Version>(json, Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this Version self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }


    internal class ParseStringConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(long) || t == typeof(long?);

        /// <summary>
        /// A JSON null yields null; otherwise the token is read as a string and parsed, so "42"
        /// gives 42L while "4x" or a value beyond the long range throws.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            long l;
            if (Int64.TryParse(value, out l))
            {
                return l;
            }
            throw new Exception("Cannot unmarshal type long");
        }

        /// <summary>
        /// Writes the long back out as a string, so 42 becomes "42", matching the quoted form
        /// ReadJson expects.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            var value = (long)untypedValue;
            serializer.Serialize(writer, value.ToString());
            return;
        }

        public static readonly ParseStringConverter Singleton = new ParseStringConverter();
    }
}
