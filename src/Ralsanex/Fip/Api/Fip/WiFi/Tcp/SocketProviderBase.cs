/*
 * Base for the socket sources that WiFi TCP actions use. It holds the probe's command and
 * live-video endpoints and a static current provider. Subclasses supply and release a socket for
 * each action. Ping reports success unless a subclass overrides it, and Sleep hands off to the
 * current task runner.
 */
using System.Net;
using Ralsanex.Fip.WiFi.Tcp;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Api.Fip.WiFi.Tcp
{
    public abstract class SocketProviderBase
    {
        internal static readonly IPEndPoint CommandEndPoint;
        internal static readonly IPEndPoint LiveVideoEndPoint;

        static SocketProviderBase()
        {
            // The FIPMOBILE_PROBE_ADDRESS environment variable can override the probe address;
            // without it a default address is used. A value that cannot be parsed makes the type's
            // static initialization fail.
            IPAddress addr = IPAddress.Parse(System.Environment.GetEnvironmentVariable("FIPMOBILE_PROBE_ADDRESS") ?? "192.168.157.1");

            // Commands go to port 7578 and live video to port 7579 on the same address.
            CommandEndPoint = new IPEndPoint(addr, 7578);
            LiveVideoEndPoint = new IPEndPoint(addr, 7579);
        }

        protected SocketProviderBase()
        {
        }

        internal abstract ISocket GetSocket(TcpAction action);

        internal abstract void ReleaseSocket(ISocket socket, TcpAction action, bool inError);

        internal bool SecondaryChannelEnable
        {
            get; set;
        }

        internal virtual bool Ping(IPEndPoint endPoint, int timeout)
        {
            return true;
        }

        /// <summary>
        /// Pings the command endpoint with the given timeout.
        /// </summary>
        internal bool Ping(int timeout)
        {
            return Ping(CommandEndPoint, timeout);
        }

        public virtual void Sleep(int msec)
        {
            TaskRunner.Current.Sleep(msec);
        }

        internal static SocketProviderBase Current { get; set; }
    }
}
