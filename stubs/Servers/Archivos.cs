// Stand-in for the company's back end: image galleries (base64 in JSON, with EXIF place/date data) and documents.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        string FileBase64(string name) => name == "" ? "" : Convert.ToBase64String(File.ReadAllBytes(Path.Combine(FilesDirectory, name)));

        string Binario(JObject i) => i["base64"] != null ? S(i, "base64") : FileBase64(S(i, "archivo"));

        // Owner key of a gallery: model, relation, reference, and the second reference for tasks (plan) and periods (indicator).
        bool Duenno(JObject i, Form f) => S(i, "rel") == f.Id("v_l_IdRelacion") && S(i, "ref") == f.Id("v_l_IdReferencia")
            && (!(S(i, "rel") == "20" || S(i, "rel") == "5") || S(i, "ref2") == f.Id("v_l_Referencia2"));

        string Obtiene_Imagenes_App(Form f)
        {
            string id = f.Id("v_l_IDImagen");
            bool bin = f["v_b_RecuperaBinario"].Equals("true", StringComparison.OrdinalIgnoreCase);
            var rows = T("imagenes", f.Id("v_l_IdModelo")).Where(i => id == "0" ? Duenno(i, f) : S(i, "id") == id).Select(i => new
            {
                ID = (int)i["id"], Name = S(i, "nombre"), Description = S(i, "descripcion"), IDusuario = S(i, "usuario"), Imagen = bin ? Binario(i) : "", timeStamp = S(i, "stamp"),
                LONGITUD = D(i, "lon"), LATITUD = D(i, "lat"), FUENTE_IMG = S(i, "fuente"), FECHAIMAGEN = S(i, "fecha")
            });
            return J(new { Imagenes = rows });
        }

        string ModificarImagen_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), id = f.Id("v_l_IDImagen");
            JObject img;
            bool all = id == "0" || f["v_b_ActualizaImagen"].Equals("true", StringComparison.OrdinalIgnoreCase);
            if (id == "0")
            {
                img = new JObject
                {
                    ["modelo"] = m, ["rel"] = f.Id("v_l_IdRelacion"), ["ref"] = f.Id("v_l_IdReferencia"), ["ref2"] = f.Id("v_l_Referencia2"),
                    ["id"] = NextId(T("imagenes")), ["usuario"] = ""
                };
                ((JArray)Store["imagenes"]).Add(img);
            }
            else
            {
                img = T("imagenes", m).FirstOrDefault(i => S(i, "id") == id);
                if (img == null)
                {
                    return X("La imagen no existe.");
                }
                if (S(img, "stamp") != f["v_s_Timestamp"])
                {
                    return X("Imágenes - Editar: No es posible guardar los cambios realizados, ya que el registro fue modificado por otro usuario.");
                }
            }
            img["nombre"] = f["v_s_Nombre"];
            img["descripcion"] = f["v_s_Descripcion"];
            if (all)
            {
                if (f["v_s_Valor"] != "")
                {
                    img["base64"] = f["v_s_Valor"];
                }
                img["lat"] = double.TryParse(f["v_l_latitud"], NumberStyles.Float, Inv, out var lat) ? lat : 0;
                img["lon"] = double.TryParse(f["v_l_longitud"], NumberStyles.Float, Inv, out var lon) ? lon : 0;
                img["fuente"] = f["v_l_Fuente_Img"];
                var fmt = f["v_s_FormatoFecha"] == "s" ? "yyyy-MM-ddTHH:mm:ss" : f["v_s_FormatoFecha"];
                img["fecha"] = DateTime.TryParseExact(f["v_dt_FechaIImagen"], fmt, Inv, DateTimeStyles.None, out var d) ? d.ToString("yyyy-MM-dd HH:mm:ss", Inv) : "";
            }
            img["stamp"] = NewImageStamp();
            return X(S(img, "id") + ";" + S(img, "stamp"));
        }

        string Eliminar_Imagen_App(Form f)
        {
            var img = T("imagenes", f.Id("v_l_IdModelo")).FirstOrDefault(i => S(i, "id") == f.Id("v_l_IDImagen"));
            if (img == null)
            {
                return X("La imagen no existe.");
            }
            if (f["v_s_Timestamp"] != "" && S(img, "stamp") != f["v_s_Timestamp"])
            {
                return X("Imágenes - Eliminar: No es posible eliminar la imagen, ya que el registro fue modificado por otro usuario.");
            }
            img.Remove();
            return X("");
        }

        string Obtiene_Documentos_App(Form f)
        {
            string id = f.Id("v_l_IdDocumento");
            bool bin = f["v_l_RecuperaArchivo"] == "1";
            var rows = T("documentos", f.Id("v_l_IdModelo")).Where(d => id != "0" ? S(d, "id") == id
                : S(d, "tipo") == f.Id("v_l_TipoRelacion") && S(d, "obj") == f.Id("v_l_IdObjeto") && S(d, "ref") == f.Id("v_l_IdReferencia")).Select(d => new
            {
                DOC_IDDOCUMENTO = (int)d["id"], RUTA = S(d, "archivo"), NOMBRE = S(d, "nombre"), DOC_GUARDADO = true, DOC_VERSION = S(d, "version"), GUARDADO = 1,
                DOC_IDREFERENCIA = int.Parse(S(d, "ref")), BIN_ARCHIVO = bin ? FileBase64(S(d, "archivo")) : ""
            });
            return J(new { Documentos = rows });
        }
    }
}
