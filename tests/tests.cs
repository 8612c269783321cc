// Tests of the plugin through IPluginSolucao, joined as example/ joins it, with the example's request
// files and, for the jobs that call the city, the stand-in service on a free local port.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using nfse_governe;
using nfsecomum;
using nfsetipos;
using Xunit;

// The plugin writes controle/ and log.txt in the working directory, which each test changes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// xUnit builds a fresh instance for each test, so the constructor and Dispose wrap every test
    /// with its own working folder and plugin.
    /// </summary>
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// Control files the plugin writes are named with this number first, as in Cnpj + "." +
        /// protocolo, so the example requests must carry this provider number.
        /// </summary>
        const string Cnpj = "11222333000181";

        static readonly Lazy<string> servico = new Lazy<string>(() =>
        {
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            // A background thread, because Servico.Main loops forever and must not keep the test
            // process alive.
            new Thread(() => nfse_servico.Servico.Main(new[] { porta.ToString() })) { IsBackground = true }.Start();
            // Polls for at most 50 attempts 100 ms apart, about 5 seconds. The address is returned
            // even if no connection succeeded, and the first call to it then fails.
            for (int i = 0; i < 50; i++)
            {
                try { new TcpClient("127.0.0.1", porta).Close(); break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            // The trailing slash matches the prefix the service registers with HttpListener.
            return "http://127.0.0.1:" + porta + "/";
        });

        readonly IPluginSolucao plugin = new plugins.plugin_governe();
        /// <summary>
        /// Field initializers run before the constructor body, so this keeps the directory from
        /// before the test changes it.
        /// </summary>
        readonly string anterior = Environment.CurrentDirectory;
        /// <summary>
        /// The GUID gives each test its own folder, so control files from one test are never seen
        /// by another.
        /// </summary>
        readonly string pasta = Path.Combine(Path.GetTempPath(), "nfse_testes_" + Guid.NewGuid().ToString("N"));
        string resposta;

        public PluginTests()
        {
            Directory.CreateDirectory(pasta);
            Environment.CurrentDirectory = pasta;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = anterior;
            // The recursive delete also removes the controle/ folder and log.txt that the plugin
            // wrote.
            Directory.Delete(pasta, true);
        }

        static T Pedido<T>(string arquivo)
        {
            // Request files are read from an example folder beside the test assembly.
            return example.Program.Ler<T>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example", arquivo));
        }

        static T Ler<T>(string xml)
        {
            // Removes any leading U+FEFF from the reply before parsing. Reading through a
            // TextReader does no byte-order detection, so that character would count as text
            // before the root element.
            return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(new StringReader(xml.TrimStart('\uFEFF')));
        }

        static tcMensagemRetorno Mensagem(object item)
        {
            // Fails unless the item is a message list. A list with no messages throws instead of
            // failing an assertion.
            return Assert.IsType<ListaMensagemRetorno>(item).MensagemRetorno[0];
        }

        static string Protocolo(string resposta)
        {
            EnviarLoteRpsResposta r = Ler<EnviarLoteRpsResposta>(resposta);
            // Items and ItemsElementName are parallel arrays, so the protocol sits at the index
            // where the Protocolo tag appears. If there is no protocol, IndexOf gives -1 and the
            // lookup throws.
            return (string)r.Items[Array.IndexOf(r.ItemsElementName, ItemsChoiceType3.Protocolo)];
        }

        NotaFiscalDTO Converte(BeltaroEnviarLoteRpsEnvio envio)
        {
            // Casts to the concrete plugin to reach the conversion alone, so these checks need
            // neither the service nor controle/.
            return ((plugins.plugin_governe)plugin).ConverteEnviarLoteRpsEnvio(envio).NotaFiscal;
        }

        // Issues the example batch and looks it up, as the synchronous job does; returns the number.
        string EmiteEConsulta()
        {
            plugin.BeltaroEnviarLoteRpsSincrono(Pedido<BeltaroEnviarLoteRpsEnvio>("enviar.xml"), servico.Value, null, 1, 0, ref resposta);
            ConsultarLoteRpsResposta r = Ler<ConsultarLoteRpsResposta>(resposta);
            // In ABRASF, Situacao 4 means the batch was processed successfully, and 3 means it was
            // processed with errors.
            Assert.Equal(4, r.Situacao);
            return Assert.IsType<ConsultarLoteRpsRespostaListaNfse>(r.Item).CompNfse[0].Nfse.InfNfse.Numero;
        }

        [Fact]
        public void VersaoERetornaURLs()
        {
            string versao = null, producao = null, homologacao = null;
            plugin.Versao(ref versao);
            plugin.RetornaURLs(ref producao, ref homologacao);
            // The plugin reports one https address for both production and homologation.
            Assert.Equal("6", versao);
            Assert.StartsWith("https://", producao);
            Assert.Equal(producao, homologacao);
        }

        [Fact]
        public void ConverteValoresRetencoesItemEAmbiente()
        {
            BeltaroEnviarLoteRpsEnvio envio = Pedido<BeltaroEnviarLoteRpsEnvio>("enviar.xml");
            NotaFiscalDTO nota = Converte(envio);
            Assert.Equal(930m, nota.Valor);
            Assert.Equal("CHAVE-DE-TESTE", nota.ChaveAutenticacao);
            // Each ...Specified flag tells XmlSerializer whether to write the matching value. A
            // retention left unspecified, like INSS here, is not sent at all.
            Assert.True(nota.ValorIRSpecified);
            Assert.Equal(15m, nota.ValorIR);
            Assert.True(nota.ValorPisPasepSpecified);
            Assert.Equal(6.5m, nota.ValorPisPasep);
            Assert.False(nota.ValorINSSSpecified);
            Assert.Null(nota.ValorINSS);
            Assert.False(nota.ValorOutrosImpostosSpecified);
            Assert.Equal("7.16", nota.Atividade);
            Assert.True(nota.Homologacao);

            // Changing Ambiente alone turns Homologacao off, so the environment comes from this
            // envelope field.
            envio.Ambiente = "p";
            Assert.False(Converte(envio).Homologacao);
        }

        [Fact]
        public void ConverteTomadorCnpjOuCpfEEmail()
        {
            BeltaroEnviarLoteRpsEnvio envio = Pedido<BeltaroEnviarLoteRpsEnvio>("enviar.xml");
            NotaFiscalDTO nota = Converte(envio);
            Assert.Equal("44555666000199", nota.Tomador.CNPJ);
            Assert.Null(nota.Tomador.CPF);
            Assert.Equal("Sao Paulo", nota.Tomador.Endereco.Cidade);
            Assert.True(nota.NotificarTomadorPorEmail);

            tcDadosTomador tomador = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador;
            // Switching the taker to a CPF must clear CNPJ. Dropping Contato leaves no e-mail, so
            // the taker is no longer notified.
            tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = ItemChoiceType.Cpf;
            tomador.IdentificacaoTomador.CpfCnpj.Item = "12345678909";
            tomador.Contato = null;
            nota = Converte(envio);
            Assert.Null(nota.Tomador.CNPJ);
            Assert.Equal("12345678909", nota.Tomador.CPF);
            Assert.False(nota.NotificarTomadorPorEmail);
        }

        [Fact]
        public void ConverteIssRetidoForaDoMunicipio()
        {
            BeltaroEnviarLoteRpsEnvio envio = Pedido<BeltaroEnviarLoteRpsEnvio>("enviar.xml");
            tcInfDeclaracaoPrestacaoServico info = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;

            // Retained, taker elsewhere, Simples Nacional: substitution, rate and the service-place address.
            NotaFiscalDTO nota = Converte(envio);
            Assert.True(nota.SubstituicaoTributaria);
            Assert.Equal(2m, nota.Aliquota);
            Assert.Equal("06010000", nota.CEPPrestacaoServico);
            Assert.Equal("Osasco", nota.CidadePrestacaoServico);
            Assert.Equal("Rua das Flores", nota.EnderecoPrestacaoServico);
            Assert.Equal("SP", nota.EstadoPrestacaoServico);

            // Not Simples Nacional: substitution without a rate.
            info.OptanteSimplesNacional = 2;
            nota = Converte(envio);
            Assert.True(nota.SubstituicaoTributaria);
            Assert.Null(nota.Aliquota);

            // The provider's municipality in the batch complement replaces the service's.
            info.OptanteSimplesNacional = 1;
            // Copying the taker's code makes provider and taker share a municipality. Substitution
            // is dropped, and the rate with it, even though the Simples Nacional flag is back at
            // 1.
            envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio = info.Tomador.Endereco.CodigoMunicipio;
            nota = Converte(envio);
            Assert.False(nota.SubstituicaoTributaria);
            Assert.Null(nota.Aliquota);

            // Not retained: no substitution and no service-place address.
            info.Servico.IssRetido = 2;
            // Zero clears the complement's municipality so it no longer stands in. The result
            // therefore turns on the retention flag alone.
            envio.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio = 0;
            nota = Converte(envio);
            Assert.False(nota.SubstituicaoTributaria);
            Assert.Null(nota.Aliquota);
            Assert.Null(nota.CEPPrestacaoServico);
        }

        [Fact]
        public void ConsultasSemControleRespondemE00()
        {
            BeltaroConsultarLoteRpsEnvio lote = Pedido<BeltaroConsultarLoteRpsEnvio>("consultarlote.xml");
            // The address is null and the fresh folder has no controle/ files, so each lookup
            // answers from the missing control data with code E00 and never reaches the service.
            plugin.BeltaroConsultarLoteRps(lote, null, null, ref resposta);
            ConsultarLoteRpsResposta r = Ler<ConsultarLoteRpsResposta>(resposta);
            Assert.Equal(3, r.Situacao);
            Assert.Equal("E00", Mensagem(r.Item).Codigo);

            // A protocol that climbs out of controle/ is refused before any file is read.
            lote.ConsultarLoteRpsEnvio.Protocolo = "x/../../segredo";
            plugin.BeltaroConsultarLoteRps(lote, null, null, ref resposta);
            r = Ler<ConsultarLoteRpsResposta>(resposta);
            Assert.Equal(3, r.Situacao);
            Assert.StartsWith("Nome de arquivo inválido", Mensagem(r.Item).Mensagem);

            plugin.BeltaroConsultarNfseRps(Pedido<BeltaroConsultarNfseRpsEnvio>("consultarrps.xml"), null, null, ref resposta);
            Assert.Equal("E00", Mensagem(Ler<ConsultarNfseRpsResposta>(resposta).Item).Codigo);

            plugin.BeltaroConsultarNfse(Pedido<BeltaroConsultarNfseEnvio>("consultarnfse.xml"), null, null, ref resposta);
            Assert.Equal("E00", Mensagem(Ler<ConsultarNfseFaixaResposta>(resposta).Item).Codigo);
        }

        [Fact]
        public void EnviarLoteRps()
        {
            BeltaroEnviarLoteRpsEnvio envio = Pedido<BeltaroEnviarLoteRpsEnvio>("enviar.xml");
            // A successful send leaves a control file named after the provider number and the
            // returned protocol, in the temporary working folder.
            plugin.BeltaroEnviarLoteRps(envio, servico.Value, null, ref resposta);
            string protocolo = Protocolo(resposta);
            Assert.False(string.IsNullOrEmpty(protocolo));
            Assert.True(File.Exists(Path.Combine("controle", Cnpj + "." + protocolo)));

            // An empty Usuario reaches the service as an empty authentication key. The service's
            // refusal comes back as a reply whose only item is a message list coded E00.
            envio.Credenciais.Usuario = "";
            plugin.BeltaroEnviarLoteRps(envio, servico.Value, null, ref resposta);
            EnviarLoteRpsResposta r = Ler<EnviarLoteRpsResposta>(resposta);
            Assert.Equal(new[] { ItemsChoiceType3.ListaMensagemRetorno }, r.ItemsElementName);
            Assert.Equal("E00", Mensagem(r.Items[0]).Codigo);
            Assert.Equal("Chave de autenticação não informada.", Mensagem(r.Items[0]).Mensagem);
        }

        [Fact]
        public void EnviarLoteRpsSincrono()
        {
            Assert.False(string.IsNullOrEmpty(EmiteEConsulta()));

            BeltaroEnviarLoteRpsEnvio envio = Pedido<BeltaroEnviarLoteRpsEnvio>("enviar.xml");
            // A zero service value is refused by the service at issue. The synchronous job then
            // answers in the lot-lookup reply form, carrying the service's message rather than a
            // send reply.
            envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorServicos = 0;
            plugin.BeltaroEnviarLoteRpsSincrono(envio, servico.Value, null, 1, 0, ref resposta);
            Assert.DoesNotContain("EnviarLoteRpsResposta", resposta);
            Assert.Equal("O valor da nota deve ser maior que zero.", Mensagem(Ler<ConsultarLoteRpsResposta>(resposta).Item).Mensagem);
        }

        [Fact]
        public void ConsultarLoteRps()
        {
            // The protocol from this send is put into the lookup request. The lookup then records
            // the note under two more control files, one keyed by the RPS identification and one
            // by the NFS-e number.
            plugin.BeltaroEnviarLoteRps(Pedido<BeltaroEnviarLoteRpsEnvio>("enviar.xml"), servico.Value, null, ref resposta);
            BeltaroConsultarLoteRpsEnvio lote = Pedido<BeltaroConsultarLoteRpsEnvio>("consultarlote.xml");
            lote.ConsultarLoteRpsEnvio.Protocolo = Protocolo(resposta);

            plugin.BeltaroConsultarLoteRps(lote, servico.Value, null, ref resposta);
            ConsultarLoteRpsResposta r = Ler<ConsultarLoteRpsResposta>(resposta);
            Assert.Equal(4, r.Situacao);
            string numero = ((ConsultarLoteRpsRespostaListaNfse)r.Item).CompNfse[0].Nfse.InfNfse.Numero;
            Assert.True(File.Exists(Path.Combine("controle", Cnpj + ".rps.12.A.1")));
            Assert.True(File.Exists(Path.Combine("controle", Cnpj + ".nfse." + numero)));
        }

        [Fact]
        public void ConsultarNfseRps()
        {
            // Issuing and looking up first creates the RPS control file. Without it, the lookup by
            // RPS answers E00, as the test without control files shows.
            string numero = EmiteEConsulta();
            plugin.BeltaroConsultarNfseRps(Pedido<BeltaroConsultarNfseRpsEnvio>("consultarrps.xml"), servico.Value, null, ref resposta);
            Assert.Equal(numero, Assert.IsType<tcCompNfse>(Ler<ConsultarNfseRpsResposta>(resposta).Item).Nfse.InfNfse.Numero);
        }

        [Fact]
        public void ConsultarNfse()
        {
            string numero = EmiteEConsulta();
            BeltaroConsultarNfseEnvio envio = Pedido<BeltaroConsultarNfseEnvio>("consultarnfse.xml");
            // Tries both the plain number and the 15-character form. For number "3" the second is
            // "2026" + "00000000003" = "202600000000003", and both must find the same note.
            foreach (string pedido in new[] { numero, "2026" + numero.PadLeft(11, '0') })
            {
                envio.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial = pedido;
                plugin.BeltaroConsultarNfse(envio, servico.Value, null, ref resposta);
                ConsultarNfseFaixaResposta r = Ler<ConsultarNfseFaixaResposta>(resposta);
                Assert.Equal(numero, Assert.IsType<ConsultarNfseFaixaRespostaListaNfse>(r.Item).CompNfse[0].Nfse.InfNfse.Numero);
                Assert.Equal("2.00", ((ConsultarNfseFaixaRespostaListaNfse)r.Item).CompNfse[0].Nfse.versao);
            }
        }

        [Fact]
        public void CancelarNfse()
        {
            BeltaroCancelarNfseEnvio envio = Pedido<BeltaroCancelarNfseEnvio>("cancelar.xml");
            // The 15-digit form loses its first 4 characters, as in the lookup by number.
            envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = "2026" + EmiteEConsulta().PadLeft(11, '0');
            // The first cancellation succeeds and yields a RetCancelamento.
            plugin.BeltaroCancelarNfse(envio, servico.Value, null, ref resposta);
            Assert.IsType<RetCancelamento>(Ler<CancelarNfseResposta>(resposta).Item);

            // The identical request is sent again. The service already holds the number as
            // cancelled, so the plugin returns its message under code E00.
            plugin.BeltaroCancelarNfse(envio, servico.Value, null, ref resposta);
            tcMensagemRetorno m = Mensagem(Ler<CancelarNfseResposta>(resposta).Item);
            Assert.Equal("E00", m.Codigo);
            Assert.Contains("já está cancelada", m.Mensagem);
        }
    }
}
