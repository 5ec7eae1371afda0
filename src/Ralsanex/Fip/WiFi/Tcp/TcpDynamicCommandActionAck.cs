/*
 * Acknowledged action whose sent text is its name followed by command bytes set through
 * UpdateCommand, which a subclass must call before processing.
 */
namespace Ralsanex.Fip.WiFi.Tcp
{
    class TcpDynamicCommandActionAck : TcpActionAck
    {
        string _command;

        public TcpDynamicCommandActionAck(string name) : base(name)
        { }

        protected void UpdateCommand(byte[] commandBytes)
        {
            _command = UpdateCommand(Name, commandBytes);
        }

        protected override byte[] GetSendBytes()
        {
            return EncodeString(_command);
        }
    }
}
