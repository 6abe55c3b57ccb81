// Stand-in for the game's highscore web service (www.dalvolix.com RocketRacerService): answers the SOAP
// UploadHighscore call of the web reference and prints each score and level name it receives.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace HighscoreService
{
	class Program
	{
		const string ServiceNamespace = "http://www.dalvolix.com/";
		const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

		static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : "8790";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://localhost:" + port + "/");
			listener.Start();
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Handle(context);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex.Message);
				}
				context.Response.Close();
			}
		}

		static void Handle(HttpListenerContext context)
		{
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			string action = context.Request.Headers["SOAPAction"];
			if (context.Request.HttpMethod != "POST" ||
				((action == null || action.IndexOf("UploadHighscore") < 0) && body.IndexOf("UploadHighscore") < 0))
			{
				Answer(context, 404, "<soap:Fault><faultcode>soap:Client</faultcode>" +
					"<faultstring>Unknown operation</faultstring></soap:Fault>");
				return;
			}

			XmlDocument doc = new XmlDocument();
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("d", ServiceNamespace);
			string score, levelName;
			try
			{
				doc.LoadXml(body);
				score = doc.SelectSingleNode("//d:UploadHighscore/d:score", ns).InnerText;
				XmlNode level = doc.SelectSingleNode("//d:UploadHighscore/d:levelName", ns);
				levelName = level != null ? level.InnerText : "";
			}
			catch (Exception ex)
			{
				Answer(context, 500, "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" +
					System.Security.SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault>");
				return;
			}

			Console.WriteLine(score + " " + levelName);
			Console.Out.Flush();
			Answer(context, 200, "<UploadHighscoreResponse xmlns=\"" + ServiceNamespace + "\">" +
				"<UploadHighscoreResult>true</UploadHighscoreResult></UploadHighscoreResponse>");
		}

		static void Answer(HttpListenerContext context, int status, string bodyContent)
		{
			byte[] data = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<soap:Envelope xmlns:soap=\"" + SoapNamespace + "\"><soap:Body>" + bodyContent +
				"</soap:Body></soap:Envelope>");
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = data.Length;
			context.Response.OutputStream.Write(data, 0, data.Length);
		}
	}
}
