/*
 * Tests FuncMain entry points against real side effects: SendMail talks to a local SMTP peer, and
 * IsFileExist checks real temp files. RunSmtpPeer serves one connection on a loopback listener and
 * returns everything the client sent once the client closes. The delivery test starts the peer
 * before calling SendMail, then waits on the task and checks the transcript. The refusal test
 * frees a port so that nothing listens on it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace FuncForVB
{
    public class FuncMainTests
    {
        // Local SMTP peer: answers each command and keeps all that the client sent
        private static Task<string> RunSmtpPeer(TcpListener oListener)
        {
            return Task.Run(() =>
            {
                StringBuilder oSent = new StringBuilder();
                // Blocks until SendMail connects; only this one client is served before the
                // listener is stopped and its port released.
                using (TcpClient oClient = oListener.AcceptTcpClient())
                {
                    StreamReader oReader = new StreamReader(oClient.GetStream());
                    // SMTP lines end in CRLF, and AutoFlush pushes each reply out before the next
                    // blocking read.
                    StreamWriter oWriter = new StreamWriter(oClient.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                    oWriter.WriteLine("220 ready");
                    bool bData = false;
                    string sLine;
                    // ReadLine returns null only when the client closes the connection, so the
                    // task finishes only then; the test bounds this with a ten-second wait.
                    while ((sLine = oReader.ReadLine()) != null)
                    {
                        oSent.AppendLine(sLine);
                        // Mail text lines get no reply. For example, after "DATA" and then
                        // "Subject: Hi there", only the closing "." is answered, with "250 ok",
                        // because "." does not start with "DATA".
                        if (bData && sLine != ".")
                        {
                            continue; // mail text up to the lone "."
                        }
                        bData = sLine.StartsWith("DATA");
                        oWriter.WriteLine(bData ? "354 go on" : sLine.StartsWith("QUIT") ? "221 bye" : "250 ok");
                    }
                }
                oListener.Stop();
                return oSent.ToString();
            });
        }

        [Fact]
        public void SendMailDeliversHtmlMailWithAttachment()
        {
            // Port 0 makes the system choose a free port, which is read back below.
            TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            Task<string> oPeer = RunSmtpPeer(oListener);
            string sPort = ((IPEndPoint)oListener.LocalEndpoint).Port.ToString();
            string sAttachFileName = Path.GetTempFileName();
            File.WriteAllText(sAttachFileName, "attached notes");

            // The eleven fields are joined in the order SendMail splits them, and the tenth is the
            // attachment path; 1 is the success result.
            int nResult = FuncMain.SendMail(string.Join("\x1", "me@example.org", "pw", "127.0.0.1", sPort, "0", "Me",
                "you@example.org", "Hi there", "<b>Hello</b>", sAttachFileName, "0"));
            File.Delete(sAttachFileName);

            Assert.Equal(1, nResult);
            Assert.True(oPeer.Wait(10000));
            string sSent = oPeer.Result;
            // The regex allows an optional space after the colon.
            Assert.Matches("MAIL FROM: ?<me@example.org>", sSent);
            Assert.Matches("RCPT TO: ?<you@example.org>", sSent);
            Assert.Contains("From: \"Me\" <me@example.org>", sSent);
            Assert.Contains("Subject: Hi there", sSent);
            Assert.Contains("<b>Hello</b>", sSent);
            Assert.Contains(Path.GetFileName(sAttachFileName), sSent);
            // The attachment must arrive base64-encoded, so the test looks for the encoding of the
            // file's text.
            Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("attached notes")), sSent);
        }

        [Fact]
        public void SendMailReturnsZeroWhenServerRefuses()
        {
            // Starting and stopping the listener yields a port with no listener, so the connection
            // is refused and SendMail must return 0.
            TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            string sPort = ((IPEndPoint)oListener.LocalEndpoint).Port.ToString();
            oListener.Stop();

            Assert.Equal(0, FuncMain.SendMail(string.Join("\x1", "me@example.org", "pw", "127.0.0.1", sPort, "0", "Me",
                "you@example.org", "Hi", "<b>Hello</b>", "", "1")));
        }

        [Fact]
        public void MsgBoxReturnsZero()
        {
            Assert.Equal(0, FuncMain.MsgBox("Hello"));
        }

        [Fact]
        public void IsFileExistOnlyForExistingFile()
        {
            string sFileName = Path.GetTempFileName();
            Assert.True(FuncMain.IsFileExist(sFileName));
            File.Delete(sFileName);
            Assert.False(FuncMain.IsFileExist(sFileName));
            // An empty path and a null path both count as not existing.
            Assert.False(FuncMain.IsFileExist(""));
            Assert.False(FuncMain.IsFileExist(null));
        }
    }
}
