// Stand-in for the company's GraphQL server (risk matrix, port 5000), executed by GraphQL.NET against the store.
using GraphQL;
using GraphQL.Resolvers;
using GraphQL.Transport;
using GraphQL.Types;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using Serializer = GraphQL.NewtonsoftJson.GraphQLSerializer;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        const string Sdl = @"
type Query {
  parametrosMatriz(modelo: ID!): [ParametrosMatriz]
  riesgosPorInherente(modelo: ID!, probabilidad: ID!, severidad: ID!): [R000RiesgosTypes]
  riesgosPorTratamiento(modelo: ID!, probabilidad: ID!, severidad: ID!): [R000RiesgosTypes]
  riesgosPorControl(modelo: ID!, probabilidad: ID!, severidad: ID!): [R000RiesgosTypes]
  riesgosPorTratamientosControles(modelo: ID!, probabilidad: ID!, severidad: ID!): [R000RiesgosTypes]
}
type ParametrosMatriz { idModelo: Int idmatriz: Int matrizGeneral: Int nameRiskresidual1: String nameRiskresidual2: String nameRiskresidual3: String
  nameProbabilidadesmc: String nameSeveridadesmc: String verCuantificaciondefault: Int timestamp: String modelo: [Modelo] matriz: [Matriz] }
type Modelo { modNombre: String modTimestamp: String }
type Matriz { r090Idmatriz: Int r090Nombre: String r090Timestamp: String matrizRelacion: [MatrizRelacion] }
type MatrizRelacion { r095Idmatriz: Int r095Idprobabilidad: Int r095Idseveridad: Int r095NivelRiesgo: Int r095Nombre: String r095Timestamp: String
  probabilidades: [Probabilidad] severidades: [Severidad] nivelRiesgo: [NivelRiesgo] }
type Probabilidad { r070Idprobabilidad: Int r070Nombre: String r070ProbabilidadMax: Float r070Timestamp: String }
type Severidad { r080Idseveridad: Int r080Nombre: String r080SeveridadMax: Float r080Timestamp: String }
type NivelRiesgo { r130Idnivel: Int r130Nombre: String r130Color: Int r130Timestamp: String }
type R000RiesgosTypes { r000Idmodelo: Int r000Idriesgo: Int r000Nombre: String r000Timestamp: String }";

        static readonly Serializer Json = new Serializer();
        ISchema schema;

        ISchema Schema()
        {
            return schema ??= global::GraphQL.Types.Schema.For(Sdl, b =>
            {
                var q = b.Types.For("Query");
                q.FieldFor("parametrosMatriz").Resolver = new FuncFieldResolver<object>(c => Parametros(c.GetArgument<string>("modelo")));
                foreach (var (field, vista) in new[] { ("riesgosPorInherente", "Inherente"), ("riesgosPorTratamiento", "Tratamiento"), ("riesgosPorControl", "Control"), ("riesgosPorTratamientosControles", "Ambos") })
                {
                    q.FieldFor(field).Resolver = new FuncFieldResolver<object>(c => Riesgos(c.GetArgument<string>("modelo"), vista, c.GetArgument<string>("probabilidad"), c.GetArgument<string>("severidad")));
                }
            });
        }

        object Riesgos(string m, string vista, string p, string s) => T("riesgos", m).Where(r => r["vistas"][vista][0].ToString() == p && r["vistas"][vista][1].ToString() == s)
            .Select(r => new { r000Idmodelo = int.Parse(m), r000Idriesgo = int.Parse(S(r, "id")), r000Nombre = S(r, "nombre"), r000Timestamp = "0x00000000000D000" + S(r, "id") }).ToList();

        object Parametros(string m)
        {
            var x = (JObject)Store["matriz"];
            if (S(x, "modelo") != m)
            {
                return new object[0];
            }
            string ts = S(x, "timestamp");
            var n = x["nombres"];
            var niveles = x["niveles"];
            var cells = x["probabilidades"].SelectMany(p => x["severidades"].Select(s =>
            {
                int pi = (int)p["id"], si = (int)s["id"], score = pi * si, nivel = score <= 2 ? 1 : score <= 4 ? 2 : 3;
                var nv = niveles.First(l => (int)l["id"] == nivel);
                return new
                {
                    r095Idmatriz = (int)x["id"], r095Idprobabilidad = pi, r095Idseveridad = si, r095NivelRiesgo = nivel, r095Nombre = S(p, "nombre") + " / " + S(s, "nombre"), r095Timestamp = ts,
                    probabilidades = new[] { new { r070Idprobabilidad = pi, r070Nombre = S(p, "nombre"), r070ProbabilidadMax = D(p, "max"), r070Timestamp = ts } },
                    severidades = new[] { new { r080Idseveridad = si, r080Nombre = S(s, "nombre"), r080SeveridadMax = D(s, "max"), r080Timestamp = ts } },
                    nivelRiesgo = new[] { new { r130Idnivel = nivel, r130Nombre = S(nv, "nombre"), r130Color = ColorInt(S(nv, "color")), r130Timestamp = ts } }
                };
            })).ToList();
            return new[]
            {
                new
                {
                    idModelo = int.Parse(m), idmatriz = (int)x["id"], matrizGeneral = 1, nameRiskresidual1 = S(n, "Control"), nameRiskresidual2 = S(n, "Tratamiento"), nameRiskresidual3 = S(n, "Ambos"),
                    nameProbabilidadesmc = S(n, "probabilidad"), nameSeveridadesmc = S(n, "severidad"), verCuantificaciondefault = (int)x["vista"], timestamp = ts,
                    modelo = new[] { new { modNombre = ModeloNombre(m), modTimestamp = ts } },
                    matriz = new[] { new { r090Idmatriz = (int)x["id"], r090Nombre = S(x, "nombre"), r090Timestamp = ts, matrizRelacion = cells } }
                }
            };
        }

        async Task GraphQL(HttpContext c)
        {
            string body;
            using (var r = new StreamReader(c.Request.Body))
            {
                body = await r.ReadToEndAsync();
            }
            var req = Json.Deserialize<GraphQLRequest>(body);
            Console.WriteLine("[server] graphql " + (req?.OperationName ?? ""));
            string reply;
            lock (gate)
            {
                reply = Schema().ExecuteAsync(Json, o =>
                {
                    o.Query = req?.Query;
                    o.Variables = req?.Variables;
                    o.OperationName = req?.OperationName;
                }).GetAwaiter().GetResult();
            }
            c.Response.ContentType = "application/json; charset=utf-8";
            await c.Response.WriteAsync(reply);
        }
    }
}
