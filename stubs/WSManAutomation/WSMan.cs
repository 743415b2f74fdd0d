// Stands in for the Windows WS-Management automation COM library (WSManAutomation), which cannot
// be had off Windows: the members WSManBase calls, over a real WS-Man client (WSManSession.cs).
using System;

namespace WSManAutomation
{
    /// <summary>
    /// Declares the automation interfaces that WSManBase calls, plus a WSManClass whose flag
    /// getters return fixed constants and whose CreateSession opens the HTTP-based WSManSession
    /// rather than a COM object.
    /// </summary>
    public interface WSMan
    {
    }

    public interface IWSManEx3 : WSMan
    {
        object CreateConnectionOptions();
        int SessionFlagCredUsernamePassword();
        int SessionFlagSkipCACheck();
        int SessionFlagSkipCNCheck();
        int SessionFlagUTF8();
        int SessionFlagUseBasic();
        object CreateSession(string connection, int flags, object connectionOptions);
        int EnumerationFlagReturnObjectAndEPR();
        int EnumerationFlagReturnEPR();
    }

    public interface IWSManConnectionOptions
    {
        string UserName { get; set; }
        string Password { set; }
    }

    public interface IWSManSession
    {
        object Enumerate(object resourceUri, string filter, string dialect, int flags);
        string Get(object resourceUri, int flags);
        string Invoke(string actionUri, object resourceUri, string parameters, int flags);
    }

    public interface IWSManEnumerator
    {
        bool AtEndOfStream { get; }
        string ReadItem();
    }

    public class WSManClass : IWSManEx3
    {
        internal const int FlagUTF8 = 0x1;
        internal const int FlagCredUsernamePassword = 0x1000;
        internal const int FlagSkipCACheck = 0x2000;
        internal const int FlagSkipCNCheck = 0x4000;
        internal const int FlagUseBasic = 0x40000;
        internal const int FlagReturnEPR = 0x1;
        internal const int FlagReturnObjectAndEPR = 0x2;

        public object CreateConnectionOptions()
        {
            return new ConnectionOptions();
        }

        public int SessionFlagCredUsernamePassword()
        {
            return FlagCredUsernamePassword;
        }

        public int SessionFlagSkipCACheck()
        {
            return FlagSkipCACheck;
        }

        public int SessionFlagSkipCNCheck()
        {
            return FlagSkipCNCheck;
        }

        public int SessionFlagUTF8()
        {
            return FlagUTF8;
        }

        public int SessionFlagUseBasic()
        {
            return FlagUseBasic;
        }

        public object CreateSession(string connection, int flags, object connectionOptions)
        {
            return new WSManSession(new Uri(connection), flags, (ConnectionOptions)connectionOptions);
        }

        public int EnumerationFlagReturnObjectAndEPR()
        {
            return FlagReturnObjectAndEPR;
        }

        public int EnumerationFlagReturnEPR()
        {
            return FlagReturnEPR;
        }
    }

    internal class ConnectionOptions : IWSManConnectionOptions
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
