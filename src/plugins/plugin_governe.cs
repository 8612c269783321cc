/*
 * Adapts a generic RPS/NFS-e plugin interface to a remote invoice service client that is used here
 * only for Emitir and Cancelar. Sending a batch converts it with ConverteEnviarLoteRpsEnvio and
 * calls Emitir. On success it builds a ConsultarLoteRpsResposta with Situacao 4 and stores it in a
 * file under the "controle" folder, named by provider CPF/CNPJ and authenticator.
 * BeltaroConsultarLoteRps reads that file back and, for Situacao 4, writes two more files keyed by
 * RPS identity and by NFS-e number, which BeltaroConsultarNfseRps and BeltaroConsultarNfse only
 * read. Queries therefore depend on a send and then a batch query having run in the same working
 * directory, while cancellation goes straight to the service.
 */
using System;
using nfsetipos;
using nfsecomum;
using System.Security.Cryptography.X509Certificates;
using nfse_governe;

namespace plugins
{
    /// <summary>
    /// Holds only constants, so calls share data solely through files under "controle" in the
    /// process working directory, resolved by CaminhoControle.
    /// </summary>
    public class plugin_governe : IPluginSolucao
    {
        /// <summary>
        /// Versao returns this short value, while VERSAO is the longer label appended to every log
        /// line of the methods below.
        /// </summary>
        private const string VERSAONOVA = "6";
        private const string VERSAO = "v6 08/08/2025";

        public void Versao(
            ref string versao)
        {
            versao = VERSAONOVA;
        }
        /// <summary>
        /// Both environments get the same endpoint. Production versus test is chosen per request
        /// instead, through the Homologacao flag derived from Ambiente.
        /// </summary>
        public void RetornaURLs(
            ref string producao,
            ref string homologacao)
        {
            producao = "https://www.nfeosasco.com.br/WebServicesEISSNFE/NotaFiscalEletronica.svc";
            homologacao = "https://www.nfeosasco.com.br/WebServicesEISSNFE/NotaFiscalEletronica.svc";
        }
        /// <summary>
        /// Sends only the first RPS of the batch, because ConverteEnviarLoteRpsEnvio reads
        /// ListaRps[0]. The caller always receives an EnviarLoteRpsResposta in resposta. On success
        /// it carries the lote number, a local receipt time and the authenticator as Protocolo. On
        /// a service error it carries a single E00 message instead.
        /// </summary>
        public void BeltaroEnviarLoteRps
            (BeltaroEnviarLoteRpsEnvio envio,
            string url,
            X509Certificate2 certificado,
            ref string resposta)
        {
            Log.WriteLine("plugin_governe BeltaroEnviarLoteRps "+VERSAO);

            // These are process-wide ServicePointManager settings. They apply to every later
            // connection made through it in this process, not only to this call, and
            // BeltaroCancelarNfse sets the same values.
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;


            EmissaoNotaFiscalRequest env = ConverteEnviarLoteRpsEnvio(envio);

            // The converted request is serialized only for logging. 512000 is just the initial
            // capacity, and MemoryStream grows past it for larger documents.
            System.IO.Stream myStream = new System.IO.MemoryStream(512000);
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(EmissaoNotaFiscalRequest));
            ser.Serialize(myStream, env);
            myStream.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] TextBytes = new byte[myStream.Length];
            myStream.Read(TextBytes, 0, (int)myStream.Length);
            string texto = System.Text.Encoding.UTF8.GetString(TextBytes);
            // Every occurrence of the authentication key in the logged XML is replaced by "***".
            // The replacement is skipped when the key is null or empty.
            if (!string.IsNullOrEmpty(env.NotaFiscal.ChaveAutenticacao)) texto = texto.Replace(env.NotaFiscal.ChaveAutenticacao, "***");
            Log.WriteLine("ENVIO convertido\r\n" + texto);
            // These tax values are logged whether or not their Specified flag was set, so an
            // omitted tax shows as its default value.
            Log.WriteLine("imposto CSLL = " + env.NotaFiscal.ValorCSLL);
            Log.WriteLine("imposto IR = " + env.NotaFiscal.ValorIR);
            Log.WriteLine("imposto INSS = " + env.NotaFiscal.ValorINSS);
            Log.WriteLine("imposto PIS = " + env.NotaFiscal.ValorPisPasep);
            Log.WriteLine("imposto COFINS = " + env.NotaFiscal.ValorCofins);
            Log.WriteLine("Outras Retenções = " + env.NotaFiscal.ValorOutrosImpostos);

            // A new client is created on each call, and its address is replaced by the url passed
            // in by the caller.
            NotaFiscalEletronicaServico servico = new NotaFiscalEletronicaServico();

            servico.Url = url;
            EmissaoNotaFiscalResponse resp = servico.Emitir(env);

            // The service reply is serialized only to write it to the log.
            myStream = new System.IO.MemoryStream(512000);
            ser = new System.Xml.Serialization.XmlSerializer(typeof(EmissaoNotaFiscalResponse));
            ser.Serialize(myStream, resp);
            myStream.Seek(0, System.IO.SeekOrigin.Begin);
            TextBytes = new byte[myStream.Length];
            myStream.Read(TextBytes, 0, (int)myStream.Length);
            string texto_resposta = System.Text.Encoding.UTF8.GetString(TextBytes);
            Log.WriteLine("RESPOSTA\r\n" + texto_resposta);

            ConsultarLoteRpsResposta respCons = null;
            System.IO.StreamWriter sw = null;
            // On success the control folder is created relative to the current working directory.
            // The control file is named "<CpfCnpj>.<Autenticador>", so provider 12345678000199 and
            // authenticator ABC123 give controle/12345678000199.ABC123. CaminhoControle throws if
            // the name would resolve outside that folder.
            if (!resp.Erro)
            {
                if (!System.IO.Directory.Exists("controle")) System.IO.Directory.CreateDirectory("controle");
                respCons = new ConsultarLoteRpsResposta();
                string nome_arquivo = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item + "." + resp.NotaFiscalGerada.Autenticador;
                sw = new System.IO.StreamWriter(CaminhoControle(nome_arquivo));
            }

            // The response uses a choice array. ItemsElementName[i] tells the serializer which
            // element Items[i] becomes, so both arrays must keep the same length and order.
            EnviarLoteRpsResposta env2 = new EnviarLoteRpsResposta();
            if (!resp.Erro)
            {
                env2.ItemsElementName = new ItemsChoiceType3[3];
                env2.Items = new object[3];
                env2.ItemsElementName[0] = ItemsChoiceType3.NumeroLote;
                env2.Items[0] = envio.EnviarLoteRpsEnvio.LoteRps.NumeroLote;
                env2.ItemsElementName[1] = ItemsChoiceType3.DataRecebimento;
                // DataRecebimento is this machine's local time, not a time returned by the
                // service.
                env2.Items[1] = DateTime.Now;
                env2.ItemsElementName[2] = ItemsChoiceType3.Protocolo;
                // BeltaroEnviarLoteRpsSincrono finds this value by searching for the <Protocolo>
                // tag in the serialized text.
                if (resp.NotaFiscalGerada.Autenticador != null) env2.Items[2] = resp.NotaFiscalGerada.Autenticador;

                // Situacao 4 is what BeltaroConsultarLoteRps looks for to produce the RPS and
                // NFS-e files.
                respCons.Situacao = 4;
                // Builds a one-note list whose real data is the RPS number, series, type and
                // emission date copied from the first RPS, plus the number and verification code
                // returned by the service. The remaining literals below are fixed values, not
                // taken from the request or the reply.
                tcCompNfse[] listaNfse = new tcCompNfse[1];
                ConsultarLoteRpsRespostaListaNfse cons = new ConsultarLoteRpsRespostaListaNfse();
                cons.CompNfse = listaNfse;
                listaNfse[0] = new tcCompNfse();
                listaNfse[0].Nfse = new tcNfse();
                listaNfse[0].Nfse.InfNfse = new tcInfNfse();
                // The stored versao comes from the lote. BeltaroConsultarLoteRps overwrites it
                // with "2.00" only in the NFS-e range file.
                listaNfse[0].Nfse.versao = envio.EnviarLoteRpsEnvio.LoteRps.versao;
                listaNfse[0].Nfse.InfNfse.ValoresNfse = new tcValoresNfse();
                listaNfse[0].Nfse.InfNfse.EnderecoPrestadorServico = new tcEndereco();
                listaNfse[0].Nfse.InfNfse.OrgaoGerador = new tcIdentificacaoOrgaoGerador();
                listaNfse[0].Nfse.InfNfse.OrgaoGerador.Uf = "XX";
                listaNfse[0].Nfse.InfNfse.DeclaracaoPrestacaoServico = new tcDeclaracaoPrestacaoServico();
                listaNfse[0].Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new tcInfDeclaracaoPrestacaoServico();
                tcInfDeclaracaoPrestacaoServico info = listaNfse[0].Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
                info.Rps = new tcInfRps();
                info.Rps.IdentificacaoRps = new tcIdentificacaoRps();
                info.Rps.IdentificacaoRps.Numero = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero;
                info.Rps.IdentificacaoRps.Serie = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie;
                info.Rps.IdentificacaoRps.Tipo = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Tipo;
                info.Rps.DataEmissao = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.DataEmissao;
                info.Rps.Status = 1;
                info.Servico = new tcDadosServico();
                info.Servico.Valores = new tcValoresDeclaracaoServico();
                info.Servico.IssRetido = 2;
                info.Servico.ItemListaServico = "x";
                info.Servico.Discriminacao = "x";
                info.Servico.CodigoMunicipio = 1234567;
                info.Servico.ExigibilidadeISS = 1;
                info.OptanteSimplesNacional = 2;
                info.IncentivoFiscal = 2;
                info.Prestador = new tcIdentificacaoPrestador();
                // This number is later passed to int.Parse to name the NFS-e file. A null or
                // non-numeric value makes BeltaroConsultarLoteRps answer with its Situacao 3
                // reply.
                if (resp.NotaFiscalGerada.Numero != null) listaNfse[0].Nfse.InfNfse.Numero = resp.NotaFiscalGerada.Numero;
                if (resp.NotaFiscalGerada.Autenticador != null) listaNfse[0].Nfse.InfNfse.CodigoVerificacao = resp.NotaFiscalGerada.Autenticador;
                // The emission date is the local time at which the reply was received, not a date
                // from the service.
                listaNfse[0].Nfse.InfNfse.DataEmissao = DateTime.Now;
                respCons.Item = cons;

                // The stored text is this ConsultarLoteRpsResposta XML, which
                // BeltaroConsultarLoteRps deserializes with the same type. Any change to its shape
                // here must be matched by the reader.
                System.IO.Stream myStream2 = new System.IO.MemoryStream(512000);
                System.Xml.Serialization.XmlSerializer ser2 = new System.Xml.Serialization.XmlSerializer(typeof(ConsultarLoteRpsResposta));
                ser2.Serialize(myStream2, respCons);
                myStream2.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] TextBytes2 = new byte[myStream2.Length];
                myStream2.Read(TextBytes2, 0, (int)myStream2.Length);
                // resposta is set here only so its value can be written to the control file. It is
                // overwritten with the EnviarLoteRpsResposta at the end of the method. WriteLine
                // adds a trailing newline that readers return as part of the file content.
                resposta = System.Text.Encoding.UTF8.GetString(TextBytes2);
                sw.WriteLine(resposta);
                sw.Close();
            }
            else
            {
                // The error reply has one element: a ListaMensagemRetorno with code E00 and the
                // service message, if there is one. No control file is written, so no later query
                // can find this send.
                env2.ItemsElementName = new ItemsChoiceType3[1];
                env2.ItemsElementName[0] = ItemsChoiceType3.ListaMensagemRetorno;
                ListaMensagemRetorno lmr = new ListaMensagemRetorno();
                lmr.MensagemRetorno = new tcMensagemRetorno[1];
                lmr.MensagemRetorno[0] = new tcMensagemRetorno();
                lmr.MensagemRetorno[0].Codigo = "E00";
                if (resp.MensagemErro != null) lmr.MensagemRetorno[0].Mensagem = resp.MensagemErro;
                env2.Items = new object[1];
                env2.Items[0] = lmr;

            }
            // Whichever branch ran, the caller receives this serialized EnviarLoteRpsResposta.
            myStream = new System.IO.MemoryStream(512000);
            ser = new System.Xml.Serialization.XmlSerializer(typeof(EnviarLoteRpsResposta));
            ser.Serialize(myStream, env2);
            myStream.Seek(0, System.IO.SeekOrigin.Begin);
            TextBytes = new byte[myStream.Length];
            myStream.Read(TextBytes, 0, (int)myStream.Length);
            resposta = System.Text.Encoding.UTF8.GetString(TextBytes);
        }
        /// <summary>
        /// Sends the batch and then immediately answers with the stored batch query. The caller
        /// therefore gets a ConsultarLoteRpsResposta-shaped text on both paths. The query reads the
        /// local control file written by the send, so it follows the send directly with no wait
        /// between them.
        /// </summary>
        public void BeltaroEnviarLoteRpsSincrono
            (BeltaroEnviarLoteRpsEnvio envio,
            string url,
            X509Certificate2 certificado,
            int tentativas,
            int intervalo,
            ref string resposta)
        {
            Log.WriteLine("plugin_governe BeltaroEnviarLoteRpsSincrono "+ VERSAO);
            BeltaroEnviarLoteRps(envio, url, certificado, ref resposta);
            // With no <Protocolo> the send took its error path. Replace renames both the opening
            // and closing root tags, so the reply reads as a ConsultarLoteRpsResposta while still
            // holding the ListaMensagemRetorno content.
            if (!resposta.Contains("<Protocolo>"))
            {
                resposta = resposta.Replace("EnviarLoteRpsResposta", "ConsultarLoteRpsResposta");
            }
            else
            {
                // The protocol taken here is the authenticator that BeltaroEnviarLoteRps wrote to
                // the response. Together with the provider CNPJ/CPF it names the control file that
                // BeltaroConsultarLoteRps reads back.
                int i1 = resposta.IndexOf("<Protocolo>") + "<Protocolo>".Length;
                // len is the index of the closing tag, not a length. For
                // "<Protocolo>ABC</Protocolo>" at index 0, i1 = 11 and len = 14, so Substring(11,
                // 3) gives "ABC".
                int len = resposta.IndexOf("</Protocolo>");
                string protocolo = resposta.Substring(i1, len - i1);
                BeltaroConsultarLoteRpsEnvio envio2 = new BeltaroConsultarLoteRpsEnvio();
                envio2.ConsultarLoteRpsEnvio = new ConsultarLoteRpsEnvio();
                // The provider is taken from the first RPS. Its CpfCnpj value must equal the
                // LoteRps CpfCnpj used to name the file at send time, or the query will not find
                // the file.
                envio2.ConsultarLoteRpsEnvio.Prestador = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Prestador;
                envio2.ConsultarLoteRpsEnvio.Protocolo = protocolo;
                BeltaroConsultarLoteRps(envio2, url, certificado, ref resposta);
            }
        }
        /// <summary>
        /// Answers from the control file named "&lt;CpfCnpj&gt;.&lt;Protocolo&gt;" rather than from
        /// the service. Any exception inside the try, such as a missing file, a name rejected by
        /// CaminhoControle, bad XML or an int.Parse failure, produces a Situacao 3 reply with E00
        /// and the exception message. On success the caller gets the file text exactly as stored.
        /// </summary>
        public void BeltaroConsultarLoteRps
            (BeltaroConsultarLoteRpsEnvio envio,
            string url,
            X509Certificate2 certificado,
            ref string resposta)
        {
            Log.WriteLine("plugin_governe BeltaroConsultarLoteRps " + VERSAO);
            ConsultarLoteRpsResposta resp = new ConsultarLoteRpsResposta();

            string nome_arquivo = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item + "." + envio.ConsultarLoteRpsEnvio.Protocolo;
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(CaminhoControle(nome_arquivo));
                resposta = sr.ReadToEnd();
                sr.Close();

                // The file text is re-encoded as UTF-8 and deserialized, so Situacao can be
                // checked and the stored NFS-e reached.
                System.IO.MemoryStream stream = new System.IO.MemoryStream(512000);
                byte[] data = System.Text.Encoding.UTF8.GetBytes(resposta);
                stream.Write(data, 0, data.Length);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ConsultarLoteRpsResposta));
                resp = (ConsultarLoteRpsResposta)ser.Deserialize(stream);
                // Only the success path of BeltaroEnviarLoteRps saves Situacao 4. Any other saved
                // state returns the file content unchanged, without writing the derived files.
                if (resp.Situacao == 4)
                {
                    ConsultarNfseRpsResposta resp2 = new ConsultarNfseRpsResposta();
                    // The cast succeeds for files written by the send path, which stores exactly
                    // one CompNfse in a ConsultarLoteRpsRespostaListaNfse whenever it sets
                    // Situacao 4.
                    tcCompNfse tcCompNfse = ((ConsultarLoteRpsRespostaListaNfse)resp.Item).CompNfse[0];
                    resp2.Item = tcCompNfse;

                    stream = new System.IO.MemoryStream(512000);
                    ser = new System.Xml.Serialization.XmlSerializer(typeof(ConsultarNfseRpsResposta));
                    ser.Serialize(stream, resp2);
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    data = new byte[stream.Length];
                    stream.Read(data, 0, (int)stream.Length);

                    // This name must match the one built in BeltaroConsultarNfseRps. int.Parse
                    // drops leading zeros, so an RPS number "00012", series "A" and type 1 give
                    // "<CpfCnpj>.rps.12.A.1". A non-numeric number throws and ends in the Situacao
                    // 3 reply.
                    nome_arquivo = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item
                        + ".rps." + int.Parse(tcCompNfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero).ToString()
                        + "." + tcCompNfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie
                        + "." + tcCompNfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Tipo;
                    // StreamWriter overwrites an existing file, so repeating the query rewrites
                    // both derived files with the same content.
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(CaminhoControle(nome_arquivo));
                    sw.WriteLine(System.Text.Encoding.UTF8.GetString(data));
                    sw.Close();

                    ConsultarNfseFaixaResposta resp3 = new ConsultarNfseFaixaResposta();
                    ConsultarNfseFaixaRespostaListaNfse resp4 = new ConsultarNfseFaixaRespostaListaNfse();
                    resp4.CompNfse = new tcCompNfse[1];
                    resp4.CompNfse[0] = tcCompNfse;
                    // This CompNfse object is shared with resp2, which has already been
                    // serialized. Changing versao here therefore affects only the NFS-e range
                    // file.
                    resp4.CompNfse[0].Nfse.versao = "2.00";
                    resp3.Item = resp4;

                    stream = new System.IO.MemoryStream(512000);
                    ser = new System.Xml.Serialization.XmlSerializer(typeof(ConsultarNfseFaixaResposta));
                    ser.Serialize(stream, resp3);
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    data = new byte[stream.Length];
                    stream.Read(data, 0, (int)stream.Length);

                    // This is read back by BeltaroConsultarNfse. The invoice number is normalized
                    // by int.Parse, so "000045" is stored as ".nfse.45".
                    nome_arquivo = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item + ".nfse." + int.Parse(tcCompNfse.Nfse.InfNfse.Numero).ToString();
                    sw = new System.IO.StreamWriter(CaminhoControle(nome_arquivo));
                    sw.WriteLine(System.Text.Encoding.UTF8.GetString(data));
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                // resp may already hold data deserialized from the file. Situacao and Item are
                // overwritten so the reply carries only the error.
                resp.Situacao = 3;
                ListaMensagemRetorno lmr = new ListaMensagemRetorno();
                lmr.MensagemRetorno = new tcMensagemRetorno[1];
                lmr.MensagemRetorno[0] = new tcMensagemRetorno();
                lmr.MensagemRetorno[0].Codigo = "E00";
                lmr.MensagemRetorno[0].Mensagem = ex.Message;
                resp.Item = lmr;

                System.IO.Stream myStream = new System.IO.MemoryStream(512000);
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ConsultarLoteRpsResposta));
                ser.Serialize(myStream, resp);
                myStream.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] TextBytes = new byte[myStream.Length];
                myStream.Read(TextBytes, 0, (int)myStream.Length);
                resposta = System.Text.Encoding.UTF8.GetString(TextBytes);
            }
        }
        /// <summary>
        /// Answered only from the RPS file written by BeltaroConsultarLoteRps. A missing file or a
        /// non-numeric RPS number inside the try gives an E00 message.
        /// </summary>
        public void BeltaroConsultarNfseRps
            (BeltaroConsultarNfseRpsEnvio envio,
            string url,
            X509Certificate2 certificado,
            ref string resposta)
        {
            Log.WriteLine("plugin_governe BeltaroConsultarNfseRps " + VERSAO);
            ConsultarNfseRpsResposta resp = new ConsultarNfseRpsResposta();

            // The name is built before the try, so a non-numeric or out-of-range RPS number throws
            // to the caller rather than producing an E00 reply. It uses the same int.Parse
            // normalization as the writer in BeltaroConsultarLoteRps.
            string nome_arquivo = envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item
                + ".rps." + int.Parse(envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero).ToString()
                + "." + envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie
                + "." + envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo;
            try
            {
                // On success the stored ConsultarNfseRpsResposta XML is returned exactly as
                // written, including its trailing newline.
                System.IO.StreamReader sr = new System.IO.StreamReader(CaminhoControle(nome_arquivo));
                resposta = sr.ReadToEnd();
                sr.Close();

            }
            catch (Exception ex)
            {
                // The error reply uses a fresh ConsultarNfseRpsResposta that carries only the
                // exception message.
                ListaMensagemRetorno lmr = new ListaMensagemRetorno();
                lmr.MensagemRetorno = new tcMensagemRetorno[1];
                lmr.MensagemRetorno[0] = new tcMensagemRetorno();
                lmr.MensagemRetorno[0].Codigo = "E00";
                lmr.MensagemRetorno[0].Mensagem = ex.Message;
                resp.Item = lmr;

                System.IO.Stream myStream = new System.IO.MemoryStream(512000);
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ConsultarNfseRpsResposta));
                ser.Serialize(myStream, resp);
                myStream.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] TextBytes = new byte[myStream.Length];
                myStream.Read(TextBytes, 0, (int)myStream.Length);
                resposta = System.Text.Encoding.UTF8.GetString(TextBytes);
            }
        }
        /// <summary>
        /// Answered only from the NFS-e file written by BeltaroConsultarLoteRps. Only the initial
        /// number of the range is used.
        /// </summary>
        public void BeltaroConsultarNfse
            (BeltaroConsultarNfseEnvio envio,
            string url,
            X509Certificate2 certificado,
            ref string resposta)
        {
            Log.WriteLine("plugin_governe BeltaroConsultarNfse " + VERSAO);
            ConsultarNfseFaixaResposta resp = new ConsultarNfseFaixaResposta();
            string numnfse = envio.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial;
            // Numbers longer than 11 characters lose their first four characters before parsing.
            // For example, "999900000045" becomes "00000045" and then 45, which selects
            // "<CpfCnpj>.nfse.45". int.Parse runs before the try, so a parse failure throws to the
            // caller.
            if (numnfse.Length > 11) numnfse = numnfse.Substring(4);
            string nome_arquivo = envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item + ".nfse." + int.Parse(numnfse).ToString();
            try
            {
                // The file read here is the range response written by BeltaroConsultarLoteRps and
                // is returned unchanged.
                System.IO.StreamReader sr = new System.IO.StreamReader(CaminhoControle(nome_arquivo));
                resposta = sr.ReadToEnd();
                sr.Close();

            }
            catch (Exception ex)
            {
                ListaMensagemRetorno lmr = new ListaMensagemRetorno();
                lmr.MensagemRetorno = new tcMensagemRetorno[1];
                lmr.MensagemRetorno[0] = new tcMensagemRetorno();
                lmr.MensagemRetorno[0].Codigo = "E00";
                lmr.MensagemRetorno[0].Mensagem = ex.Message;
                resp.Item = lmr;

                System.IO.Stream myStream = new System.IO.MemoryStream(512000);
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ConsultarNfseFaixaResposta));
                ser.Serialize(myStream, resp);
                myStream.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] TextBytes = new byte[myStream.Length];
                myStream.Read(TextBytes, 0, (int)myStream.Length);
                resposta = System.Text.Encoding.UTF8.GetString(TextBytes);
            }
        }

        /// <summary>
        /// Calls the service directly and converts its reply. No control file is read or changed,
        /// so the stored query files still describe the note as it was issued.
        /// </summary>
        public void BeltaroCancelarNfse
            (BeltaroCancelarNfseEnvio envio,
            string url,
            X509Certificate2 certificado,
            ref string resposta)
        {
            Log.WriteLine("plugin_governe BeltaroCancelarNfse " + VERSAO);

            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            string num = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero;
            // Applies the same trimming as BeltaroConsultarNfse but keeps the result as a string,
            // so leading zeros remain. For example, "999900000045" is sent as "00000045".
            if (num.Length > 11) num = num.Substring(4);

            CancelamentoNotaFiscalRequest pedido = new CancelamentoNotaFiscalRequest();
            // Equals is case-sensitive, so any Ambiente other than exactly "p" sends Homologacao
            // true.
            pedido.Homologacao = !envio.Ambiente.Equals("p");
            pedido.NumeroNota = num;
            // The authentication key comes from Credenciais.Usuario, the same source the emission
            // request uses.
            pedido.ChaveAutenticacao = envio.Credenciais.Usuario;

            NotaFiscalEletronicaServico servico = new NotaFiscalEletronicaServico();
            servico.Url = url;

            CancelamentoNotaFiscalResponse resp = servico.Cancelar(pedido);
            System.IO.Stream myStream = new System.IO.MemoryStream(512000);
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(CancelamentoNotaFiscalResponse));
            ser.Serialize(myStream, resp);
            myStream.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] TextBytes = new byte[myStream.Length];
            myStream.Read(TextBytes, 0, (int)myStream.Length);
            string texto_resposta = System.Text.Encoding.UTF8.GetString(TextBytes);
            Log.WriteLine("RESPOSTA\r\n" + texto_resposta);


            CancelarNfseResposta cancelarNfseResposta = new CancelarNfseResposta();
            // Cancellation is treated as successful unless the service both marks Erro as
            // specified and sets it to true. A reply with ErroSpecified false counts as success
            // even if MensagemErro has text.
            if (!resp.ErroSpecified || !resp.Erro)
            {
                RetCancelamento retCancelamento = new RetCancelamento();
                retCancelamento.NfseCancelamento = new tcCancelamentoNfse[1];
                retCancelamento.NfseCancelamento[0] = new tcCancelamentoNfse();
                retCancelamento.NfseCancelamento[0].Confirmacao = new tcConfirmacaoCancelamento();
                // The confirmation time is local and the original request is echoed back, so
                // nothing from the service reply appears in a successful answer.
                retCancelamento.NfseCancelamento[0].Confirmacao.DataHora = DateTime.Now;
                retCancelamento.NfseCancelamento[0].Confirmacao.Pedido = envio.CancelarNfseEnvio.Pedido;
                retCancelamento.NfseCancelamento[0].versao = "2.00";
                cancelarNfseResposta.Item = retCancelamento;
            }
            else
            {
                ListaMensagemRetorno lmr = new ListaMensagemRetorno();
                lmr.MensagemRetorno = new tcMensagemRetorno[1];
                lmr.MensagemRetorno[0] = new tcMensagemRetorno();
                lmr.MensagemRetorno[0].Codigo = "E00";
                lmr.MensagemRetorno[0].Mensagem = resp.MensagemErro;
                cancelarNfseResposta.Item = lmr;
            }

            myStream = new System.IO.MemoryStream(512000);
            ser = new System.Xml.Serialization.XmlSerializer(typeof(CancelarNfseResposta));
            ser.Serialize(myStream, cancelarNfseResposta);
            myStream.Seek(0, System.IO.SeekOrigin.Begin);
            TextBytes = new byte[myStream.Length];
            myStream.Read(TextBytes, 0, (int)myStream.Length);
            resposta = System.Text.Encoding.UTF8.GetString(TextBytes);
        }
        /// <summary>
        /// Maps only ListaRps[0] into one NotaFiscalDTO. It also changes its input, because
        /// serv.ItemListaServico is replaced by the formatted value, which the caller's object
        /// keeps afterwards.
        /// </summary>
        public EmissaoNotaFiscalRequest ConverteEnviarLoteRpsEnvio(BeltaroEnviarLoteRpsEnvio orig)
        {
            EmissaoNotaFiscalRequest destino = new EmissaoNotaFiscalRequest();
            destino.NotaFiscal = new NotaFiscalDTO();

            tcInfDeclaracaoPrestacaoServico info = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            tcDadosServico serv = info.Servico;
            tcValoresDeclaracaoServico val = serv.Valores;

            destino.NotaFiscal.ChaveAutenticacao = orig.Credenciais.Usuario;
            destino.NotaFiscal.Tomador = new PessoaDTO();
            // codmuntomador stays 0 when there is no tomador address. That keeps
            // SubstituicaoTributaria unset further down.
            int codmuntomador = 0;
            bool email_valido = false;
            if (info.Tomador != null)
            {
                PessoaDTO t = destino.NotaFiscal.Tomador;
                tcDadosTomador t2 = info.Tomador;
                if (t2.IdentificacaoTomador != null)
                {
                    // Any identifier not tagged Cnpj is treated as a CPF.
                    if (t2.IdentificacaoTomador.CpfCnpj.ItemElementName == ItemChoiceType.Cnpj)
                    {
                        if (t2.IdentificacaoTomador.CpfCnpj.Item != null) t.CNPJ = t2.IdentificacaoTomador.CpfCnpj.Item;
                    }
                    else
                    {
                        if (t2.IdentificacaoTomador.CpfCnpj.Item != null) t.CPF = t2.IdentificacaoTomador.CpfCnpj.Item;
                    }
                    if (t2.IdentificacaoTomador.InscricaoMunicipal != null) t.InscricaoMunicipal = t2.IdentificacaoTomador.InscricaoMunicipal;
                }
                if (t2.RazaoSocial != null) t.Nome = t2.RazaoSocial;
                if (t2.Endereco != null)
                {
                    t.Endereco = new EnderecoDTO();
                    // Inside this branch TipoLogradouro is set to "Rua" and Pais to "Brasil"
                    // regardless of the input.
                    t.Endereco.TipoLogradouro = "Rua";
                    if (t2.Endereco.Endereco != null) t.Endereco.Logradouro = t2.Endereco.Endereco;
                    if (t2.Endereco.Numero != null) t.Endereco.Numero = t2.Endereco.Numero;
                    if (t2.Endereco.Complemento != null) t.Endereco.Complemento = t2.Endereco.Complemento;
                    if (t2.Endereco.Bairro != null) t.Endereco.Bairro = t2.Endereco.Bairro;
                    // The city name comes from the first ComplementoRps entry, because the address
                    // type supplies only a municipality code. Cidade stays unset when
                    // ComplementoRps is null.
                    if (orig.ComplementoRps != null)
                    {
                        t.Endereco.Cidade = orig.ComplementoRps[0].NomeMunicipioTomador;
                    }
                    if (t2.Endereco.Uf != null) t.Endereco.Estado = t2.Endereco.Uf;
                    t.Endereco.Pais = "Brasil";
                    if (t2.Endereco.Cep != null) t.Endereco.CEP = t2.Endereco.Cep;
                }
                if (t2.Contato != null && t2.Contato.Email != null)
                {
                    t.Email = t2.Contato.Email;
                }
                if (t2.Endereco != null) codmuntomador = t2.Endereco.CodigoMunicipio;
                // Only the presence of an email string is checked, with no format test. The result
                // drives NotificarTomadorPorEmail.
                email_valido = t.Email != null;
            }

            destino.NotaFiscal.TomadorEstrangeiro = false;

            if (serv.Discriminacao != null) destino.NotaFiscal.InformacoesAdicionais = serv.Discriminacao;
            if (serv.ItemListaServico != null)
            {
                serv.ItemListaServico = FormataItemListaServico(serv.ItemListaServico);
                destino.NotaFiscal.Atividade = serv.ItemListaServico;
            }
            // Valor is net of both discounts. For example, ValorServicos 1000,
            // DescontoIncondicionado 50 and DescontoCondicionado 20 give 930. If ValorServicos is
            // zero or less, Valor keeps its default.
            if (serv.Valores.ValorServicos > 0) destino.NotaFiscal.Valor = serv.Valores.ValorServicos - serv.Valores.DescontoIncondicionado - serv.Valores.DescontoCondicionado;
            if (serv.Valores.ValorDeducoes > 0) destino.NotaFiscal.ValorDeducao = serv.Valores.ValorDeducoes;
            // Each retention is sent only when it is positive, with its Specified flag set so the
            // serializer emits it. Zero or negative values are left out of the XML.
            if (val.ValorIr > 0)
            {
                destino.NotaFiscal.ValorIRSpecified = true;
                destino.NotaFiscal.ValorIR = val.ValorIr;
            }
            if (val.ValorInss > 0)
            {
                destino.NotaFiscal.ValorINSSSpecified = true;
                destino.NotaFiscal.ValorINSS = val.ValorInss;
            }
            if (val.ValorCofins > 0)
            {
                destino.NotaFiscal.ValorCofinsSpecified = true;
                destino.NotaFiscal.ValorCofins = val.ValorCofins;
            }
            if (val.ValorPis > 0)
            {
                destino.NotaFiscal.ValorPisPasepSpecified = true;
                destino.NotaFiscal.ValorPisPasep = val.ValorPis;
            }
            if (val.ValorCsll > 0)
            {
                destino.NotaFiscal.ValorCSLLSpecified = true;
                destino.NotaFiscal.ValorCSLL = val.ValorCsll;
            }
            if (val.OutrasRetencoes > 0)
            {
                destino.NotaFiscal.ValorOutrosImpostosSpecified = true;
                destino.NotaFiscal.ValorOutrosImpostos = val.OutrasRetencoes;
            }

            // The reference municipality is the service municipality, unless the lote complement
            // supplies a positive provider municipality code, which then takes its place.
            int codmunreferencia = serv.CodigoMunicipio;
            if (orig.ComplementoLote != null && orig.ComplementoLote.DadosPrestador != null && orig.ComplementoLote.DadosPrestador.Endereco != null
                && orig.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio > 0)
            {
               
                codmunreferencia = orig.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio;
            }

            // Set only when IssRetido and both codes are positive. For example, IssRetido 1 with
            // tomador 100 and reference 200 gives true, IssRetido 2 gives false, and tomador code
            // 0 leaves the field unset.
            if (serv.IssRetido > 0 && codmuntomador > 0 && codmunreferencia > 0) destino.NotaFiscal.SubstituicaoTributaria = (serv.IssRetido == 1 && codmuntomador != codmunreferencia);

            // Unlike the line above, zero codes are not excluded here, so a tomador without an
            // address (code 0) counts as a different municipality. The rate is sent only for
            // OptanteSimplesNacional 1 with a positive Aliquota.
            if (serv.IssRetido == 1 && codmuntomador != codmunreferencia && orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.OptanteSimplesNacional == 1 && serv.Valores.Aliquota > 0)
            {
                destino.NotaFiscal.Aliquota = serv.Valores.Aliquota;
            }

            // With retained ISS, the place of service is filled from the provider address in
            // ComplementoLote and the city from NomeMunicipioPrestador.
            if (serv.IssRetido == 1)
            {
                destino.NotaFiscal.CEPPrestacaoServico = orig.ComplementoLote.DadosPrestador.Endereco.Cep;
                destino.NotaFiscal.CidadePrestacaoServico = orig.ComplementoLote.NomeMunicipioPrestador;
                destino.NotaFiscal.EnderecoPrestacaoServico = orig.ComplementoLote.DadosPrestador.Endereco.Endereco;
                destino.NotaFiscal.EstadoPrestacaoServico = orig.ComplementoLote.DadosPrestador.Endereco.Uf;
            }
            // Uses the same case-sensitive "p" rule as cancellation. Any other value marks the
            // note as a test note.
            destino.NotaFiscal.Homologacao = !orig.Ambiente.Equals("p");
            destino.NotaFiscal.NotificarTomadorPorEmail = email_valido;

            return destino;
        }


        /// <summary>
        /// Resolves a control file name to a full path inside the "controle" folder, which is taken
        /// relative to the current working directory.
        /// </summary>
        private static string CaminhoControle(string nome_arquivo)
        {
            string pasta = System.IO.Path.GetFullPath("controle");
            string caminho = System.IO.Path.GetFullPath(System.IO.Path.Combine(pasta, nome_arquivo));
            // Comparing against the folder plus a separator rejects names that resolve outside the
            // folder. For example, "../x" resolves beside "controle" and throws, and so do sibling
            // folders such as "controle2" and the folder itself. The comparison ignores case.
            if (!caminho.StartsWith(pasta + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Nome de arquivo inválido: " + nome_arquivo);
            return caminho;
        }

        /// <summary>
        /// Funcao para corrigir itens de lista de serviço que contenham zeros a esquerda. Ex.: 07.16 passa a ser 7.16
        /// </summary>
        private string FormataItemListaServico(string itemListaServico)
        {
            // Only 5-character values starting with '0' change, and only one zero is dropped. So
            // "14.01" passes through and "00.10" becomes "0.10".
            if (itemListaServico.Length == 5 && itemListaServico[0] == '0') itemListaServico = itemListaServico.Substring(1, 4);

            return itemListaServico;
        }
    }
}
