/*
 * Declares two exception types that add no members of their own.
 */
using System;

namespace RtuAdmin.Framework.Protocols.SSH.Transactions
{
    public class SshTransferApplicationException : Exception
    {
    }

    public class SshTransferException : Exception
    {
    }
}
