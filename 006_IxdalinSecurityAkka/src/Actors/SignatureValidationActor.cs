/*
 * Checks the signature embedded in a file inside an Akka actor. For ValidateSignature, the file
 * text is read through the injected file abstraction, the splitter separates the signed content
 * from the signature, and the validator checks the two against the certificate. The verdict goes
 * back to the sender as SignatureValidated, with the request's RequesterId and path. If handling
 * throws, the restart hook sends a false verdict for that file.
 */
using System;
using System.IO.Abstractions;
using System.Security.Cryptography.X509Certificates;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Security.Akka.Messages.Commands;
using Ixdalin.Security.Akka.Messages.Events;
using Ixdalin.Security.Akka.Services.Contract;
using Ixdalin.Security.Hash;
using Ixdalin.Security.Signature.Services.Contract;

namespace Ixdalin.Security.Akka.Actors
{
    public class SignatureValidationActor : ReceiveActor
    {
        public const string Name = "SignatureValidationActor";
        private readonly ISignatureValidator _signatureValidator;
        private readonly ISignatureFileSplitter _signatureFileSplitter;
        /// <summary>
        /// File reads go through this System.IO.Abstractions interface rather than calling File
        /// directly.
        /// </summary>
        private readonly IFile _fileAccess;
        readonly Logging _log;

        public SignatureValidationActor(ISignatureValidator signatureValidator, ISignatureFileSplitter signatureFileSplitter, IFile fileAccess)
        {
            this._signatureValidator = signatureValidator;
            this._signatureFileSplitter = signatureFileSplitter;
            this._fileAccess = fileAccess;
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            Become(Ready);
        }

        public static Props CreateProps(ISignatureValidator signatureValidator, ISignatureFileSplitter signatureFileSplitter, IFile fileAccess)
        {
            return Props.Create<SignatureValidationActor>(signatureValidator, signatureFileSplitter, fileAccess);
        }

        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandled");
        }

        protected override void PreRestart(Exception reason, object? message)
        {
            // Echoing both RequesterId and FilePath lets the requester match the false verdict to
            // the file that failed.
            ValidateSignature msg = (ValidateSignature)message;
            Sender.Tell(new SignatureValidated(msg.RequesterId, false, msg.FilePath));
            base.PreRestart(reason, message);
        }

        #region states

        void Ready()
        {
            Receive<ValidateSignature>(msg =>
            {
                _log.Info("ValidateSignature", $"RequesterId: {msg.RequesterId} - Directory: {msg.FilePath}");
                HandleValidateFilesIntegrity(msg);
            });
        }
        #endregion


        #region private method
        void HandleValidateFilesIntegrity(ValidateSignature msg)
        {
            string content = _fileAccess.ReadAllText(msg.FilePath);
            // Under default Akka supervision, which restarts the actor on an exception, an
            // unreadable file or a missing signature throwing here ends in the false reply from
            // PreRestart.
            var contents = _signatureFileSplitter.Split(content);
            string trimmedContent = contents.fileContent;
            string signature = contents.signature;
            // The content checked is the splitter's output, not the raw file text, and the
            // encoding tells the validator how the signature string is written.
            bool isValid = _signatureValidator.IsValidRSAStringSignature(trimmedContent, signature, msg.SignatureEncode, msg.Certificate);


            Sender.Tell(new SignatureValidated(msg.RequesterId, isValid, msg.FilePath));
        }        
        #endregion
    }
}
