using Akka.Actor;
using Akka.Event;
using System;
using System.Security.Cryptography.X509Certificates;
using static SelreDor.Security.Akka.Features.Hash.Enums;
using SelreDor.Security.Akka.Extensions;
using SelreDor.Security.Akka.Features.Signature.Services.Contracts;
using SelreDor.Security.Akka.Messages.Contracts;
using System.Security.Cryptography;
using System.IO.Abstractions;
using SelreDor.Security.Akka.Actors;

namespace SelreDor.Security.Akka.Features.Signature.Actors;
/// <summary>
/// Answers every ValidateSignature with exactly one SignatureValidated to the sender. Validation
/// can throw instead of returning false: the split may leave empty or whitespace-only content or
/// signature (ArgumentException), the signature may not be valid Base64 or hex (FormatException),
/// or the file may be unreadable. In those cases a restarting supervisor calls PreRestart, which
/// replies IsValid false with the same CorrelationId and FilePath. PreRestart casts the failing
/// message to ValidateSignature, so this must stay the only message the actor handles.
/// </summary>
internal class SignatureValidator
    : ReceiveActor
{
    // Nome identificador interno do ator, principalmente usado em logs.
    internal const string Name = "SignatureValidator";
    // Serviço de log para registrar informações relevantes para debug e monitoramento.
    private readonly ILoggingAdapter _log = Context.GetLogger();

    // Serviço responsável pela lógica de geração e validação de assinaturas.
    private readonly ISignatureService _signatureService;
    // Serviço para dividir o conteúdo de assinaturas em partes (conteúdo e assinatura).
    private readonly ISignatureFileSplitter _signatureFileSplitter;
    // Serviço de E/S para arquivos, facilita testes unitários.
    private readonly IFile _fileAccess;

    // Construtor do ator. Recebe os serviços necessários via injeção de dependência.
    public SignatureValidator(ISignatureService signatureService, ISignatureFileSplitter signatureFileSplitter, IFile fileAccess)
    {
        // Validação de argumentos para evitar erros em tempo de execução.
        ArgumentNullException.ThrowIfNull(signatureService, nameof(signatureService));
        ArgumentNullException.ThrowIfNull(signatureFileSplitter, nameof(signatureFileSplitter));
        ArgumentNullException.ThrowIfNull(fileAccess, nameof(fileAccess));

        // Armazena as referências dos serviços para uso posterior.
        _signatureService = signatureService;
        _signatureFileSplitter = signatureFileSplitter;
        _fileAccess = fileAccess;

        // Configura o handler para mensagens do tipo ValidateSignature.
        Receive<ValidateSignature>(msg =>
        {
            // Loga informações sobre o recebimento da mensagem.
            _log.ReceiveMessageInfo(Name, msg, Sender, $"Directory: {msg.FilePath}");
            // Executa a validação da assinatura.
            bool isValid = HandleValidateFilesIntegrity(msg);
            // Envia a resposta para o remetente com o resultado da validação.
            Sender.Tell(new SignatureValidated(msg.CorrelationId, isValid, msg.FilePath));
            return;
        });
    }

    // Método chamado antes do reinício do ator em caso de erro.
    protected override void PreRestart(Exception reason, object message)
    {
        // Extrai a mensagem original que causou o erro.
        var msg = (ValidateSignature)message;
        // Envia uma resposta informando que a validação falhou.
        Sender.Tell(new SignatureValidated(msg.CorrelationId, false, msg.FilePath));
        // Chama o método base para continuar o fluxo normal de restart.
        base.PreRestart(reason, message);
    }

    // Lógica principal de validação da integridade/assinatura de um arquivo.
    private bool HandleValidateFilesIntegrity(ValidateSignature msg)
    {
        // Lê todo o conteúdo do arquivo.
        string contentFile = _fileAccess.ReadAllText(msg.FilePath);
        // Divide o conteúdo em parte sem a assinatura e a própria assinatura.
        var (content, signature) = _signatureFileSplitter.Split(contentFile);

        // Valida a assinatura RSA usando o certificado e algoritmo informados na mensagem.
        return _signatureService.IsValidRSAStringSignature(content, signature, msg.SignatureEncode, msg.Certificate, msg.AlgorithmName);
    }

    // Mensagem interna para requisitar validação de assinatura de um arquivo.
    internal record ValidateSignature(Guid CorrelationId, X509Certificate2 Certificate, HashEncode SignatureEncode, string FilePath, HashAlgorithmName AlgorithmName)
        : MessageIdentifiable<Guid>(CorrelationId);

    // Mensagem interna para encapsular o resultado da validação.
    internal record SignatureValidated(Guid CorrelationId, bool IsValid, string FilePath)
        : MessageIdentifiable<Guid>(CorrelationId)
    {
        // Converte a mensagem em uma instância de evento de domínio para uso externo.
        internal SignatureValidatedEvent ToEvent(ValidateSignatureCommand reference) => 
            // Cria uma instância do evento com as mesmas informações relevantes da mensagem.
            new(CorrelationId, reference, IsValid, string.Empty);
    }
}
