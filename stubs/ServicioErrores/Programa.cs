// Stand-in for the SOAP error service that EnvioErrores reports to, which cannot be had here.
// It answers the SOAP 1.2 call Informa on the prefix it is given (an address on 127.0.0.1) and
// records the six fields of each call as an XML file in the given folder.
//   mono ServicioErrores.exe http://127.0.0.1:8731/ /tmp/registro
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ServicioErrores
{
    internal static class Programa
    {
        private const string Respuesta =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<soap12:Envelope xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">" +
            "<soap12:Body><InformaResponse xmlns=\"http://www.dalrazo.es/\" /></soap12:Body></soap12:Envelope>";

        private static void Main(string[] args)
        {
            string v_carpeta = args[1];
            Directory.CreateDirectory(v_carpeta);
            var v_servidor = new HttpListener();
            v_servidor.Prefixes.Add(args[0]);
            v_servidor.Start();
            for (int v_numero = 1; ; v_numero++)
            {
                HttpListenerContext v_peticion = v_servidor.GetContext();
                try
                {
                    XDocument v_sobre = XDocument.Load(v_peticion.Request.InputStream);
                    XNamespace v_ns = "http://www.dalrazo.es/";
                    XElement v_informa = v_sobre.Descendants(v_ns + "Informa").Single();
                    var v_campos = new XElement("Informa", v_informa.Elements().Select(p_campo => new XElement(p_campo.Name.LocalName, p_campo.Value)));
                    v_campos.Save(Path.Combine(v_carpeta, string.Format("informa-{0}.xml", v_numero)));
                    Responder(v_peticion, 200, Respuesta);
                }
                catch (Exception v_error)
                {
                    Responder(v_peticion, 500, v_error.Message);
                }
            }
        }

        private static void Responder(HttpListenerContext p_peticion, int p_estado, string p_texto)
        {
            byte[] v_cuerpo = Encoding.UTF8.GetBytes(p_texto);
            p_peticion.Response.StatusCode = p_estado;
            p_peticion.Response.ContentType = "application/soap+xml; charset=utf-8";
            p_peticion.Response.OutputStream.Write(v_cuerpo, 0, v_cuerpo.Length);
            p_peticion.Response.Close();
        }
    }
}
