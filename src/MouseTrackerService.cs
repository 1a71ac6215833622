using System;
using WebSocketSharp.Server;
using WebSocketSharp;
using ScitepMouseEventsCLI;


namespace WebSocketServer.Services


{
    internal class MouseTrackerService : WebSocketBehavior
    {
        protected override void OnMessage(MessageEventArgs e)
        {
            try
            {
                int interval;
                // Unparsable, empty or "0" input leaves the value at 0, which the next check turns
                // into the default.
                Int32.TryParse(e.Data, out interval);
                if (interval == 0)
                {
                    // Default interval of 12 is used for missing or zero input; negative numbers
                    // pass through unchanged.
                    interval = 12;
                }
                string result = ScitepMouseEventsWrapper.StartMeasure(interval);
                Send(result);
            }
            catch (Exception exception)
            {
                Send("Exception: " + exception.Message);
            }
        }
      
    }
}
