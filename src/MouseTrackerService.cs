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
                int TIME_INTERVAL;
                // Unparsable, empty or "0" input leaves the value at 0, which the next check turns
                // into the default.
                Int32.TryParse(e.Data, out TIME_INTERVAL);
                if (TIME_INTERVAL == 0)
                {
                    // Default interval of 12 is used for missing or zero input; negative numbers
                    // pass through unchanged.
                    TIME_INTERVAL = 12;
                }
                string result = ScitepMouseEventsWrapper.StartMeasure(TIME_INTERVAL);
                Send(result);
            }
            catch (Exception exception)
            {
                Send("Exception: " + exception.Message);
            }
        }
      
    }
}
