/*
 * Opens a WebSocket to a fixed local port and sends one text frame, "Creatool_" followed by the
 * project type and ID joined by underscores, returning false after reporting any failure.
 */
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

namespace PrideVik.LIB.Classes
{
    internal class MACSocketBearer
    {
        public string ProjectType { get; set; }
        public string ProjectID { get; set; }
        public MACSocketBearer(string type, string projectID)
        {
            ProjectType = type;
            ProjectID = projectID;
        }

        public bool Send()
        {
            try
            {
                ClientWebSocket webSocket = new ClientWebSocket();
                // Wait blocks the caller until connected; failures arrive wrapped in
                // AggregateException, which the catch below handles.
                webSocket.ConnectAsync(new Uri("ws://127.0.0.1:21000"), CancellationToken.None).Wait();

                // Envía los datos al servidor
                byte[] message = Encoding.UTF8.GetBytes("Creatool_" + ProjectType + "_" + ProjectID);
                webSocket.SendAsync(new ArraySegment<byte>(message), WebSocketMessageType.Text, true, CancellationToken.None).Wait();

                return true;
            }
            catch (Exception ex)
            {
                UserMethods.ParseError(ex, "SendSocketMessage", true);
                return false;
            }
        }
    }
}
