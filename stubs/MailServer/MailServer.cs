// Plain stand-in for the feedback mail server (not that server): an SMTP receiver on 127.0.0.1 that offers STARTTLS
// and AUTH, accepts any sender's login, and keeps each mail that arrives (sender, recipient, subject and decoded body).
// Its TLS certificate is made for 127.0.0.1 on first use and trusted for the current user, as a local test server's is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace MailServer
{
    public sealed class Mail
    {
        public string From;
        public string To;
        public string Subject;
        public string Body;
    }

    public sealed class Receiver : IDisposable
    {
        public const int DefaultPort = 2525;
        const string Subject = "CN=127.0.0.1 mail stand-in";

        readonly TcpListener _listener;
        readonly X509Certificate2 _certificate = Certificate();

        public List<Mail> Mails { get; } = new List<Mail>();

        Receiver(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(Accept);
        }

        public static Receiver Start(int port = DefaultPort)
        {
            return new Receiver(port);
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Session(client));
            }
        }

        void Session(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                bool tls = false;
                var mail = new Mail();
                writer.WriteLine("220 127.0.0.1 stand-in ESMTP");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    switch (verb)
                    {
                        case "EHLO":
                            writer.WriteLine("250-127.0.0.1");
                            writer.WriteLine(tls ? "250 AUTH LOGIN PLAIN" : "250 STARTTLS");
                            break;
                        case "STARTTLS":
                            writer.WriteLine("220 ready");
                            var ssl = new SslStream(stream);
                            ssl.AuthenticateAsServer(_certificate);
                            stream = ssl;
                            reader = new StreamReader(stream, Encoding.ASCII);
                            writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                            tls = true;
                            break;
                        case "AUTH":
                            if (line.ToUpperInvariant().StartsWith("AUTH LOGIN"))
                            {
                                if (line.Split(' ').Length < 3)
                                {
                                    writer.WriteLine("334 VXNlcm5hbWU6");
                                    reader.ReadLine();
                                }
                                writer.WriteLine("334 UGFzc3dvcmQ6");
                                reader.ReadLine();
                            }
                            writer.WriteLine("235 accepted");
                            break;
                        case "MAIL":
                            mail.From = line.Substring(line.IndexOf(':') + 1).Trim();
                            writer.WriteLine("250 ok");
                            break;
                        case "RCPT":
                            // Each RCPT replaces the recipient kept so far, so a mail sent to
                            // several recipients keeps only the last one. An SMTP server accepts
                            // each of them.
                            mail.To = line.Substring(line.IndexOf(':') + 1).Trim();
                            writer.WriteLine("250 ok");
                            break;
                        case "DATA":
                            writer.WriteLine("354 end with .");
                            Keep(mail, reader);
                            mail = new Mail();
                            writer.WriteLine("250 kept");
                            break;
                        case "QUIT":
                            writer.WriteLine("221 bye");
                            return;
                        default:
                            writer.WriteLine("250 ok");
                            break;
                    }
                }
            }
        }

        void Keep(Mail mail, StreamReader reader)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var body = new StringBuilder();
            bool inBody = false;
            string line;
            while ((line = reader.ReadLine()) != null && line != ".")
            {
                if (line.StartsWith("..")) line = line.Substring(1);
                if (inBody) body.Append(line).Append("\r\n");
                else if (line.Length == 0) inBody = true;
                else if (line.Contains(':')) headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
            }
            headers.TryGetValue("Subject", out mail.Subject);
            headers.TryGetValue("Content-Transfer-Encoding", out string encoding);
            mail.Body = string.Equals(encoding, "base64", StringComparison.OrdinalIgnoreCase)
                ? Encoding.UTF8.GetString(Convert.FromBase64String(body.ToString().Replace("\r\n", "")))
                : body.ToString();
            lock (Mails) Mails.Add(mail);
        }

        /// <summary>The certificate for 127.0.0.1: found in the current user's store, or made and trusted there.</summary>
        static X509Certificate2 Certificate()
        {
            using (var my = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                my.Open(OpenFlags.ReadWrite);
                foreach (var found in my.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, Subject, false))
                {
                    if (found.HasPrivateKey && found.NotAfter > DateTime.Now.AddDays(1)) return found;
                }
                using (var rsa = RSA.Create(2048))
                {
                    var request = new CertificateRequest(Subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    var names = new SubjectAlternativeNameBuilder();
                    names.AddIpAddress(IPAddress.Loopback);
                    request.CertificateExtensions.Add(names.Build());
                    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                    var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
                    var certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
                    my.Add(certificate);
                    using (var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
                    {
                        root.Open(OpenFlags.ReadWrite);
                        root.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
                    }
                    return certificate;
                }
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
