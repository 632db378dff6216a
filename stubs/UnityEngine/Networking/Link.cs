// Part of the UNet stand-in: one TCP link between a server and a client of this machine (loopback in every run),
// carrying messages each prefixed by its length. Nothing blocks: a connect completes on a later pump, sends queue
// and go out together on the next pump (or at the close), as the socket takes them, so what one frame sends arrives
// together as UNet's channels flush once a frame; Receive hands over the whole messages that have arrived. A link
// that the other end closed, or that failed, is Closed.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class Link
    {
        static readonly List<Link> open = new List<Link>();

        readonly Socket socket;
        Task connecting;
        readonly List<byte> outgoing = new List<byte>();
        byte[] incoming = new byte[8192];
        int received;

        internal bool Closed { get; private set; }

        internal bool Connecting { get { return connecting != null; } }

        Link(Socket socket)
        {
            this.socket = socket;
            socket.NoDelay = true;
            open.Add(this);
        }

        internal static Link Accepted(Socket socket)
        {
            socket.Blocking = false;
            return new Link(socket);
        }

        internal static Link Connect(string address, int port)
        {
            var link = new Link(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
            link.connecting = link.socket.ConnectAsync(address, port);
            return link;
        }

        internal string RemoteAddress { get { return ((IPEndPoint)socket.RemoteEndPoint).Address.MapToIPv4().ToString(); } }

        // True once, on the pump where the connect completes; a failed connect closes the link.
        internal bool ConnectCompleted()
        {
            if (connecting == null || !connecting.IsCompleted) return false;
            bool ok = connecting.Status == TaskStatus.RanToCompletion;
            connecting = null;
            if (!ok) Close();
            else socket.Blocking = false;
            return ok;
        }

        internal void Send(byte[] message)
        {
            if (Closed) return;
            outgoing.AddRange(BitConverter.GetBytes(message.Length));
            outgoing.AddRange(message);
        }

        internal void Flush()
        {
            if (Closed || connecting != null || outgoing.Count == 0) return;
            try
            {
                int sent = socket.Send(outgoing.ToArray(), SocketFlags.None, out SocketError error);
                if (error != SocketError.Success && error != SocketError.WouldBlock) Close();
                else outgoing.RemoveRange(0, sent);
            }
            catch (SocketException) { Close(); }
            catch (ObjectDisposedException) { Close(); }
        }

        internal List<byte[]> Receive()
        {
            var messages = new List<byte[]>();
            if (Closed || connecting != null) return messages;
            Flush();
            try
            {
                while (!Closed && socket.Available > 0)
                {
                    if (received == incoming.Length) Array.Resize(ref incoming, incoming.Length * 2);
                    int n = socket.Receive(incoming, received, incoming.Length - received, SocketFlags.None);
                    if (n == 0) break;
                    received += n;
                }
                // A readable socket with nothing to read: the other end has closed.
                if (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0) Closed = true;
            }
            catch (SocketException) { Closed = true; }
            catch (ObjectDisposedException) { Closed = true; }
            int at = 0;
            while (received - at >= 4)
            {
                int length = BitConverter.ToInt32(incoming, at);
                if (received - at - 4 < length) break;
                var message = new byte[length];
                Array.Copy(incoming, at + 4, message, 0, length);
                messages.Add(message);
                at += 4 + length;
            }
            Array.Copy(incoming, at, incoming, 0, received - at);
            received -= at;
            if (Closed) Close();
            return messages;
        }

        // A send that fails while closing closes again: only the first close flushes.
        internal void Close()
        {
            if (open.Remove(this)) Flush();
            Closed = true;
            connecting = null;
            try { socket.Close(); } catch (SocketException) { }
        }

        // A fresh engine: every link of the old one goes.
        internal static void CloseAll()
        {
            foreach (var link in open.ToArray()) link.Close();
        }
    }
}
