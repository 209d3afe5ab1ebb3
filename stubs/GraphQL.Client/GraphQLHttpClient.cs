// Stand-in for GraphQL.Client (GraphQLHttpClient, GraphQLRequest, GraphQLResponse) and
// GraphQL.Client.Serializer.Newtonsoft: the request is posted as JSON {"query", "variables",
// "operationName"} to EndPoint, and the reply's "data" and "errors" are read with Newtonsoft.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GraphQL.Client.Serializer.Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace GraphQL
{
    public class GraphQLRequest
    {
        [JsonProperty("query")]
        public string Query { get; set; }

        [JsonProperty("operationName", NullValueHandling = NullValueHandling.Ignore)]
        public string OperationName { get; set; }

        [JsonProperty("variables", NullValueHandling = NullValueHandling.Ignore)]
        public object Variables { get; set; }
    }

    public class GraphQLResponse<T>
    {
        public T Data { get; set; }
        public GraphQLError[] Errors { get; set; }
    }

    /// <summary>
    /// Only Message is read here, while GraphQL.Client's GraphQLError also carries Locations, Path
    /// and Extensions.
    /// </summary>
    public class GraphQLError
    {
        public string Message { get; set; }
    }
}

namespace GraphQL.Client.Serializer.Newtonsoft
{
    public class NewtonsoftJsonSerializer
    {
        public JsonSerializerSettings JsonSerializerSettings { get; } = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            MissingMemberHandling = MissingMemberHandling.Ignore
        };
    }
}

namespace GraphQL.Client.Http
{
    public class GraphQLHttpClientOptions
    {
        public Uri EndPoint { get; set; }
    }

    public class GraphQLHttpClient
    {
        static readonly HttpClient http = new HttpClient();
        readonly JsonSerializerSettings settings;

        public GraphQLHttpClient(GraphQLHttpClientOptions options, NewtonsoftJsonSerializer serializer)
        {
            Options = options;
            settings = serializer.JsonSerializerSettings;
        }

        public GraphQLHttpClientOptions Options { get; }

        public async Task<GraphQLResponse<T>> SendQueryAsync<T>(GraphQLRequest request, CancellationToken cancellationToken = default)
        {
            var body = new StringContent(JsonConvert.SerializeObject(request, settings), Encoding.UTF8, "application/json");
            // GraphQL.Client throws its GraphQLHttpRequestException for a failed HTTP status.
            // Here, a failed reply with a JSON body comes back as a response, and only a non-JSON
            // body makes EnsureSuccessStatusCode throw HttpRequestException.
            using (var reply = await http.PostAsync(Options.EndPoint, body, cancellationToken).ConfigureAwait(false))
            {
                var text = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
                JObject json;
                try
                {
                    json = JObject.Parse(text);
                }
                catch (JsonReaderException)
                {
                    reply.EnsureSuccessStatusCode();
                    throw;
                }
                var serializer = JsonSerializer.Create(settings);
                return new GraphQLResponse<T>
                {
                    Data = json["data"] is JToken data && data.Type != JTokenType.Null ? data.ToObject<T>(serializer) : default,
                    Errors = json["errors"]?.ToObject<GraphQLError[]>(serializer)
                };
            }
        }
    }
}
