// The host's part: creates the plugin as the host program does, reads one request file and calls
// one job with it.
// Use: example <enviar|enviarsincrono|consultarlote|consultarrps|consultarnfse|cancelar> <request.xml> [url]
using System;
using nfsecomum;
using nfsetipos;

namespace example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The plugin is built directly, as the host does, and asked for its version and its
            // two addresses before the arguments are checked, so these three lines print even when
            // the run then stops for want of arguments.
            IPluginSolucao plugin = new plugins.plugin_governe();
            string versao = null, producao = null, homologacao = null;
            plugin.Versao(ref versao);
            plugin.RetornaURLs(ref producao, ref homologacao);
            Console.WriteLine("Versao: " + versao);
            Console.WriteLine("Producao: " + producao);
            Console.WriteLine("Homologacao: " + homologacao);
            // Fewer than two arguments ends the run with exit code 1 and no job is called.
            if (args.Length < 2) return 1;

            // A third argument replaces the address; without one, the homologation address the
            // plugin reported is used.
            string url = args.Length > 2 ? args[2] : homologacao;
            string resposta = null;
            switch (args[0])
            {
                // Every job is given a null certificate; the synchronous one also gets 1 and 0 for
                // its tentativas and intervalo arguments.
                case "enviar": plugin.BeltaroEnviarLoteRps(Ler<BeltaroEnviarLoteRpsEnvio>(args[1]), url, null, ref resposta); break;
                case "enviarsincrono": plugin.BeltaroEnviarLoteRpsSincrono(Ler<BeltaroEnviarLoteRpsEnvio>(args[1]), url, null, 1, 0, ref resposta); break;
                case "consultarlote": plugin.BeltaroConsultarLoteRps(Ler<BeltaroConsultarLoteRpsEnvio>(args[1]), url, null, ref resposta); break;
                case "consultarrps": plugin.BeltaroConsultarNfseRps(Ler<BeltaroConsultarNfseRpsEnvio>(args[1]), url, null, ref resposta); break;
                case "consultarnfse": plugin.BeltaroConsultarNfse(Ler<BeltaroConsultarNfseEnvio>(args[1]), url, null, ref resposta); break;
                case "cancelar": plugin.BeltaroCancelarNfse(Ler<BeltaroCancelarNfseEnvio>(args[1]), url, null, ref resposta); break;
                // An unknown job name returns 1 before the plugin is called, so nothing is printed
                // as a reply.
                default: Console.WriteLine("Job desconhecido: " + args[0]); return 1;
            }
            Console.WriteLine(resposta);
            return 0;
        }

        /// <summary>
        /// Reads the whole file as one T. The tests reuse this method, so requests are read the
        /// same way in both places. The root element must match T's XmlRoot; otherwise
        /// XmlSerializer throws InvalidOperationException.
        /// </summary>
        public static T Ler<T>(string arquivo)
        {
            using (System.IO.StreamReader sr = new System.IO.StreamReader(arquivo))
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(sr);
        }
    }
}
