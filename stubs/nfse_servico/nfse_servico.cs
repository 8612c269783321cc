// Stand-in for the city's invoicing SOAP service: answers the Emitir and Cancelar operations that
// src/nfse_governe/Reference.cs sends, with notes kept in memory while it runs. Listens on
// http://127.0.0.1:<port>/, the port given as the only argument.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace nfse_servico
{
    public static class Servico
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Tempuri = "http://tempuri.org/";
        static readonly XNamespace Mensagem = "http://schemas.datacontract.org/2004/07/Eissnfe.Negocio.WebServices.Mensagem";
        static readonly XNamespace Prestador = "http://schemas.datacontract.org/2004/07/Eissnfe.Dominio.DataTransferObject.Prestador";

        // Issued notes by number, with the authentication key they were issued under.
        static readonly Dictionary<int, string> chaves = new Dictionary<int, string>();
        static readonly HashSet<int> canceladas = new HashSet<int>();

        static string endereco;

        public static void Main(string[] args)
        {
            endereco = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(endereco);
            listener.Start();
            Console.WriteLine("nfse_servico ouvindo em " + endereco);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                string acao = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
                string operacao = acao.Substring(acao.LastIndexOf('/') + 1);
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                if (operacao != "Emitir" && operacao != "Cancelar") ctx.Response.StatusCode = 404;
                else
                {
                    object[] resultado;
                    try
                    {
                        XDocument pedido = XDocument.Load(ctx.Request.InputStream);
                        resultado = operacao == "Emitir" ? Emitir(pedido) : Cancelar(pedido);
                    }
                    catch (Exception ex)
                    {
                        resultado = Erro("Requisição inválida: " + ex.Message);
                    }
                    XDocument resposta = new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                        new XElement(Tempuri + (operacao + "Response"), new XElement(Tempuri + (operacao + "Result"), resultado)))));
                    byte[] corpo = System.Text.Encoding.UTF8.GetBytes(resposta.ToString(SaveOptions.DisableFormatting));
                    ctx.Response.OutputStream.Write(corpo, 0, corpo.Length);
                }
                ctx.Response.Close();
            }
        }

        static string Valor(XDocument pedido, string nome)
        {
            XElement e = pedido.Descendants().FirstOrDefault(x => x.Name.LocalName == nome);
            return e == null ? "" : e.Value.Trim();
        }

        static object[] Erro(string mensagem)
        {
            return new object[] { new XElement(Mensagem + "Erro", true), new XElement(Mensagem + "MensagemErro", mensagem) };
        }

        static object[] Emitir(XDocument pedido)
        {
            string chave = Valor(pedido, "ChaveAutenticacao");
            if (chave == "") return Erro("Chave de autenticação não informada.");
            decimal valor;
            if (!decimal.TryParse(Valor(pedido, "Valor"), NumberStyles.Number, CultureInfo.InvariantCulture, out valor) || valor <= 0)
                return Erro("O valor da nota deve ser maior que zero.");

            int numero = chaves.Count + 1;
            chaves[numero] = chave;
            string autenticador = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            return new object[] {
                new XElement(Mensagem + "Erro", false),
                new XElement(Mensagem + "NotaFiscalGerada",
                    new XElement(Prestador + "Autenticador", autenticador),
                    new XElement(Prestador + "Link", endereco + "nota/" + numero + "/" + autenticador),
                    new XElement(Prestador + "Numero", numero)) };
        }

        static object[] Cancelar(XDocument pedido)
        {
            int numero;
            if (!int.TryParse(Valor(pedido, "NumeroNota"), NumberStyles.None, CultureInfo.InvariantCulture, out numero) || !chaves.ContainsKey(numero))
                return Erro("Nota fiscal não encontrada.");
            if (!canceladas.Add(numero)) return Erro("A nota fiscal " + numero + " já está cancelada.");
            return new object[] { new XElement(Mensagem + "Erro", false) };
        }
    }
}
