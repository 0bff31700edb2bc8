/*
 * Opens the SSH connection as a blocking transaction. It first asks the session manager for the
 * session that matches the project's security setting. If that connect fails and the project is
 * secured, it rebuilds the session with the device's own credentials and tries once more.
 */
namespace RtuAdmin.Framework.Protocols.SSH.Transactions
{
    using System.Net.Sockets;
    using App.Framework;
    using App.Framework.Transactions;
    using IxvoRio.NWorkflow;
    using global::Zalnemex.Utilities.Logging;
    using Renci.SshNet.Common;

    public class SshNetConnectTransaction : BlockingOperationTransaction<VoidType>
    {
        private readonly ISshNetSessionManager _sshNetSessionManager;

        public SshNetConnectTransaction(ITransactionListener<VoidType> listener, string transactionName, ILogger logger, ISshNetSessionManager sshNetSessionManager) : base(listener, transactionName, logger)
        {
            _sshNetSessionManager = sshNetSessionManager;
        }

        // ReSharper disable once FunctionTooLong
        protected override BlockingMethodOutcome<VoidType> Execute()
        {
            Logger.Trace("Starting connect transaction.");

            // This replaces the session manager's current session, so later transactions use the
            // one built here.
            _sshNetSessionManager.SetSessionToMostLikely();

            if (ConnectionMade())
            {
                return Outcome.Success;
            }

            // Only a secured project has a second set of credentials to try; an unsecured one has
            // already used the device credentials.
            if (_sshNetSessionManager.IsSecured())
            {
                return ConnectionMadeWithUnsecuredCredentials();
            }

            return Outcome.Failure;
        }

        private BlockingMethodOutcome<VoidType> ConnectionMadeWithUnsecuredCredentials()
        {
            _sshNetSessionManager.SetSessionToUnsecured();
            return ConnectionMade() ? Outcome.Success : Outcome.Failure;
        }

        /// <summary>
        /// Socket, SSH connection and authentication failures count as a failed attempt; any other
        /// exception escapes the transaction.
        /// </summary>
        private bool ConnectionMade()
        {
            try
            {
                _sshNetSessionManager.Session.Connect();
            }
            catch (SocketException)
            {
                Logger.Debug("Connection failed.");
                return false;
            }
            catch (SshConnectionException)
            {
                Logger.Debug("Connection failed.");
                return false;
            }
            catch (SshAuthenticationException)
            {
                Logger.Debug("SshAuthenticationException.");
                return false;
            }
            return true;
        }
    }
}
