// Stand-in for the vendor's activation web service (a licence server that can't be had here).
// Answers the SOAP 1.1 Activate call on http://localhost:8089/ and always refuses: the answer names
// the code it was given and is never a key.
using System;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace ActivationService
{
    internal static class Program
    {
        private static void Main()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:8089/");
            listener.Start();
            Console.WriteLine("Activation service stand-in listening on http://localhost:8089/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception caught)
                {
                    Console.WriteLine(caught.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            XElement activate = XDocument.Load(context.Request.InputStream).Descendants().First(e => e.Name.LocalName == "Activate");
            string code = (string)activate.Element(activate.Name.Namespace + "ActivationCode");
            Console.WriteLine("Activate " + code + ": refused");
            string answer = string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<ActivateResponse xmlns=\"{0}\"><ActivateResult>{1}</ActivateResult></ActivateResponse>" +
                "</soap:Body></soap:Envelope>",
                activate.Name.NamespaceName,
                SecurityElement.Escape("The activation code " + code + " is not valid."));
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
