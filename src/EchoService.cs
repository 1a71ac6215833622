using WebSocketSharp;
using WebSocketSharp.Server;
using System.Windows.Forms;
using System.Net.WebSockets;
using ScitepMouseEventsCLI;


namespace WebSocketServer.Services
{
    /// <summary>
    /// Replies to each text message with the same data prefixed by "Echo: ".
    /// </summary>
    public class EchoService : WebSocketBehavior
    {
        protected override void OnMessage(MessageEventArgs e)
        {
            Send("Echo: " + e.Data);

        }


    }

}
