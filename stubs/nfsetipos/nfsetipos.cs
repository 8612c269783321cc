// Stand-in for the host program's "nfsetipos" assembly: the standard NFS-e request and reply types
// (ABRASF schema) and the host's own "Beltaro...Envio" envelopes, with only the members the plugin
// uses, as plain public fields for XmlSerializer.
using System;
using System.Xml.Serialization;

namespace nfsetipos
{
    internal static class Esquema
    {
        internal const string Nfse = "http://www.abrasf.org.br/nfse.xsd";
    }

    // Host envelopes

    [XmlType(Namespace = Esquema.Nfse)]
    [XmlRoot(Namespace = Esquema.Nfse, IsNullable = false)]
    public class BeltaroEnviarLoteRpsEnvio
    {
        public EnviarLoteRpsEnvio EnviarLoteRpsEnvio;
        public Credenciais Credenciais;
        public string Ambiente;
        [XmlElement("ComplementoRps")]
        public ComplementoRps[] ComplementoRps;
        public ComplementoLote ComplementoLote;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class Credenciais
    {
        public string Usuario;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class ComplementoRps
    {
        public string NomeMunicipioTomador;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class ComplementoLote
    {
        public tcDadosPrestador DadosPrestador;
        public string NomeMunicipioPrestador;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    [XmlRoot(Namespace = Esquema.Nfse, IsNullable = false)]
    public class BeltaroConsultarLoteRpsEnvio
    {
        public ConsultarLoteRpsEnvio ConsultarLoteRpsEnvio;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    [XmlRoot(Namespace = Esquema.Nfse, IsNullable = false)]
    public class BeltaroConsultarNfseRpsEnvio
    {
        public ConsultarNfseRpsEnvio ConsultarNfseRpsEnvio;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    [XmlRoot(Namespace = Esquema.Nfse, IsNullable = false)]
    public class BeltaroConsultarNfseEnvio
    {
        public ConsultarNfseFaixaEnvio ConsultarNfseFaixaEnvio;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    [XmlRoot(Namespace = Esquema.Nfse, IsNullable = false)]
    public class BeltaroCancelarNfseEnvio
    {
        public CancelarNfseEnvio CancelarNfseEnvio;
        public string Ambiente;
        public Credenciais Credenciais;
    }

    // Requests

    [XmlType(Namespace = Esquema.Nfse)]
    public class EnviarLoteRpsEnvio
    {
        public tcLoteRps LoteRps;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcLoteRps
    {
        public string NumeroLote;
        public tcCpfCnpj CpfCnpj;
        [XmlArrayItem("Rps", IsNullable = false)]
        public tcDeclaracaoPrestacaoServico[] ListaRps;
        [XmlAttribute]
        public string versao;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcDeclaracaoPrestacaoServico
    {
        public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcInfDeclaracaoPrestacaoServico
    {
        public tcInfRps Rps;
        public tcDadosServico Servico;
        public tcIdentificacaoPrestador Prestador;
        public tcDadosTomador Tomador;
        public sbyte OptanteSimplesNacional;
        public sbyte IncentivoFiscal;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcInfRps
    {
        public tcIdentificacaoRps IdentificacaoRps;
        public DateTime DataEmissao;
        public sbyte Status;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcIdentificacaoRps
    {
        public string Numero;
        public string Serie;
        public sbyte Tipo;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcDadosServico
    {
        public tcValoresDeclaracaoServico Valores;
        public sbyte IssRetido;
        public string ItemListaServico;
        public string Discriminacao;
        public int CodigoMunicipio;
        public sbyte ExigibilidadeISS;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcValoresDeclaracaoServico
    {
        public decimal ValorServicos;
        public decimal ValorDeducoes;
        public decimal ValorPis;
        public decimal ValorCofins;
        public decimal ValorInss;
        public decimal ValorIr;
        public decimal ValorCsll;
        public decimal OutrasRetencoes;
        public decimal Aliquota;
        public decimal DescontoIncondicionado;
        public decimal DescontoCondicionado;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcIdentificacaoPrestador
    {
        public tcCpfCnpj CpfCnpj;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcCpfCnpj
    {
        [XmlElement("Cnpj", typeof(string))]
        [XmlElement("Cpf", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item;
        [XmlIgnore]
        public ItemChoiceType ItemElementName;
    }

    [XmlType(Namespace = Esquema.Nfse, IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        Cnpj,
        Cpf,
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcDadosTomador
    {
        public tcIdentificacaoTomador IdentificacaoTomador;
        public string RazaoSocial;
        public tcEndereco Endereco;
        public tcContato Contato;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcIdentificacaoTomador
    {
        public tcCpfCnpj CpfCnpj;
        public string InscricaoMunicipal;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcEndereco
    {
        public string Endereco;
        public string Numero;
        public string Complemento;
        public string Bairro;
        public int CodigoMunicipio;
        public string Uf;
        public string Cep;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcContato
    {
        public string Email;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcDadosPrestador
    {
        public tcEndereco Endereco;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class ConsultarLoteRpsEnvio
    {
        public tcIdentificacaoPrestador Prestador;
        public string Protocolo;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class ConsultarNfseRpsEnvio
    {
        public tcIdentificacaoRps IdentificacaoRps;
        public tcIdentificacaoPrestador Prestador;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class ConsultarNfseFaixaEnvio
    {
        public tcIdentificacaoPrestador Prestador;
        public ConsultarNfseFaixaEnvioFaixa Faixa;
    }

    /// <summary>
    /// Only NumeroNfseInicial is kept here, so a NumeroNfseFinal element is dropped when the
    /// request is read, unlike the ABRASF Faixa, which holds both ends of the range.
    /// </summary>
    [XmlType(Namespace = Esquema.Nfse)]
    public class ConsultarNfseFaixaEnvioFaixa
    {
        public string NumeroNfseInicial;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class CancelarNfseEnvio
    {
        public tcPedidoCancelamento Pedido;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcPedidoCancelamento
    {
        public tcInfPedidoCancelamento InfPedidoCancelamento;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcInfPedidoCancelamento
    {
        public tcIdentificacaoNfse IdentificacaoNfse;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcIdentificacaoNfse
    {
        public string Numero;
    }

    // Replies

    [XmlType(Namespace = Esquema.Nfse)]
    [XmlRoot(Namespace = Esquema.Nfse, IsNullable = false)]
    public class EnviarLoteRpsResposta
    {
        [XmlElement("DataRecebimento", typeof(DateTime))]
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        [XmlElement("NumeroLote", typeof(string))]
        [XmlElement("Protocolo", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items;
        [XmlIgnore]
        public ItemsChoiceType3[] ItemsElementName;
    }

    [XmlType(Namespace = Esquema.Nfse, IncludeInSchema = false)]
    public enum ItemsChoiceType3
    {
        DataRecebimento,
        ListaMensagemRetorno,
        NumeroLote,
        Protocolo,
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class ListaMensagemRetorno
    {
        [XmlElement("MensagemRetorno")]
        public tcMensagemRetorno[] MensagemRetorno;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcMensagemRetorno
    {
        public string Codigo;
        public string Mensagem;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    [XmlRoot(Namespace = Esquema.Nfse, IsNullable = false)]
    public class ConsultarLoteRpsResposta
    {
        public sbyte Situacao;
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        [XmlElement("ListaNfse", typeof(ConsultarLoteRpsRespostaListaNfse))]
        public object Item;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class ConsultarLoteRpsRespostaListaNfse
    {
        [XmlElement("CompNfse")]
        public tcCompNfse[] CompNfse;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcCompNfse
    {
        public tcNfse Nfse;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcNfse
    {
        public tcInfNfse InfNfse;
        [XmlAttribute]
        public string versao;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcInfNfse
    {
        public string Numero;
        public string CodigoVerificacao;
        public DateTime DataEmissao;
        public tcValoresNfse ValoresNfse;
        public tcEndereco EnderecoPrestadorServico;
        public tcIdentificacaoOrgaoGerador OrgaoGerador;
        public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico;
    }

    /// <summary>
    /// This stub gives the class no members, so reading a ValoresNfse element keeps none of its
    /// children. The ABRASF tcValoresNfse carries values such as ValorLiquidoNfse.
    /// </summary>
    [XmlType(Namespace = Esquema.Nfse)]
    public class tcValoresNfse
    {
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcIdentificacaoOrgaoGerador
    {
        public string Uf;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    [XmlRoot(Namespace = Esquema.Nfse, IsNullable = false)]
    public class ConsultarNfseRpsResposta
    {
        [XmlElement("CompNfse", typeof(tcCompNfse))]
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        public object Item;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    [XmlRoot(Namespace = Esquema.Nfse, IsNullable = false)]
    public class ConsultarNfseFaixaResposta
    {
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        [XmlElement("ListaNfse", typeof(ConsultarNfseFaixaRespostaListaNfse))]
        public object Item;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class ConsultarNfseFaixaRespostaListaNfse
    {
        [XmlElement("CompNfse")]
        public tcCompNfse[] CompNfse;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    [XmlRoot(Namespace = Esquema.Nfse, IsNullable = false)]
    public class CancelarNfseResposta
    {
        [XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
        [XmlElement("RetCancelamento", typeof(RetCancelamento))]
        public object Item;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class RetCancelamento
    {
        [XmlElement("NfseCancelamento")]
        public tcCancelamentoNfse[] NfseCancelamento;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcCancelamentoNfse
    {
        public tcConfirmacaoCancelamento Confirmacao;
        [XmlAttribute]
        public string versao;
    }

    [XmlType(Namespace = Esquema.Nfse)]
    public class tcConfirmacaoCancelamento
    {
        public tcPedidoCancelamento Pedido;
        public DateTime DataHora;
    }
}
