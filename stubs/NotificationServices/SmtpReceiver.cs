// Stand-in for the mail server that part 006's e-mail task sends to (the EmailConfig row's Server
// and Port): a minimal SMTP receiver on 127.0.0.1 that keeps each message as sent (Messages).
// It offers no authentication or TLS, so the sender sends without them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace NotificationServices
{
    public class SmtpReceiver
    {
        public class Message
        {
            public string From { get; set; }
            public List<string> To { get; } = new List<string>();
            /// <summary>The message as sent (headers and MIME body), dot-stuffing removed.</summary>
            public string Data { get; set; }
        }

        public TcpListener Listener { get; private set; }
        public List<Message> Messages { get; } = new List<Message>();

        public static SmtpReceiver Start(int Port)
        {
            SmtpReceiver Receiver = new SmtpReceiver { Listener = new TcpListener(IPAddress.Loopback, Port) };
            Receiver.Listener.Start();
            new Thread(Receiver.Accept) { IsBackground = true }.Start();
            return Receiver;
        }

        public void Stop()
        {
            Listener.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient Client;
                try { Client = Listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                new Thread(() => Session(Client)) { IsBackground = true }.Start();
            }
        }

        private void Session(TcpClient Client)
        {
            using (Client)
            using (StreamReader Reader = new StreamReader(Client.GetStream(), Encoding.UTF8))
            using (StreamWriter Writer = new StreamWriter(Client.GetStream(), new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
            {
                Message Current = new Message();
                Writer.WriteLine("220 127.0.0.1 SMTP listo");
                string Line;
                while ((Line = Reader.ReadLine()) != null)
                {
                    string Command = Line.Length < 4 ? Line.ToUpperInvariant() : Line.Substring(0, 4).ToUpperInvariant();
                    switch (Command)
                    {
                        case "EHLO":
                        case "HELO":
                            Writer.WriteLine("250 127.0.0.1");
                            break;
                        case "MAIL":
                            Current = new Message { From = Address(Line) };
                            Writer.WriteLine("250 OK");
                            break;
                        case "RCPT":
                            Current.To.Add(Address(Line));
                            Writer.WriteLine("250 OK");
                            break;
                        case "DATA":
                            Writer.WriteLine("354 Termine con <CRLF>.<CRLF>");
                            StringBuilder Data = new StringBuilder();
                            while ((Line = Reader.ReadLine()) != null && Line != ".")
                            {
                                Data.Append(Line.StartsWith(".") ? Line.Substring(1) : Line).Append("\r\n");
                            }
                            Current.Data = Data.ToString();
                            lock (Messages) Messages.Add(Current);
                            Console.WriteLine($"{DateTime.Now:HH:mm:ss} SMTP {Current.From} -> {string.Join(", ", Current.To)}: {Regex.Match(Current.Data, "^Subject: (.*)$", RegexOptions.Multiline).Groups[1].Value.Trim()}; adjuntos: {string.Join(", ", Regex.Matches(Current.Data, "filename=\"?([^\";\r\n]+)").Cast<Match>().Select(x => x.Groups[1].Value))}");
                            Writer.WriteLine("250 OK");
                            break;
                        case "QUIT":
                            Writer.WriteLine("221 Adiós");
                            return;
                        // Unlike standard SMTP, where RSET discards the sender and recipients,
                        // this receiver only replies 250 and keeps Current. Since Current is also
                        // the message already added to Messages after DATA, a RCPT sent before the
                        // next MAIL still adds a recipient to the stored message.
                        case "RSET":
                        case "NOOP":
                            Writer.WriteLine("250 OK");
                            break;
                        default:
                            Writer.WriteLine("502 Comando no implementado");
                            break;
                    }
                }
            }
        }

        private static string Address(string Line)
        {
            int Start = Line.IndexOf('<'), End = Line.LastIndexOf('>');
            return Start >= 0 && End > Start ? Line.Substring(Start + 1, End - Start - 1) : Line.Substring(Line.IndexOf(':') + 1).Trim();
        }
    }
}
