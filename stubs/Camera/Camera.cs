// Stand-in for an IP camera of the brand (a device is not rebuilt): it answers only the HTTP
// requests the plug-in makes, on 127.0.0.1, and only with the right user name and password.
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

namespace CameraStub
{
    public class Camera
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _brand;
        private readonly string _authorization;
        private long _alarmStatus;

        public Camera(int port, string brand, string userName, string password)
        {
            _brand = brand;
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
            _listener.Prefixes.Add("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
        }

        /// <summary>
        /// The alarm status that vb.htm?getalarmstatus answers: one bit per alarm.
        /// </summary>
        public long AlarmStatus
        {
            get { return Interlocked.Read(ref _alarmStatus); }
            set { Interlocked.Exchange(ref _alarmStatus, value); }
        }

        public void Start()
        {
            _listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    // The client went away before the answer was written.
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string body;
            if (context.Request.Headers["Authorization"] != _authorization)
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"camera\"");
                body = "401 Unauthorized";
            }
            else if (context.Request.Url.AbsolutePath == "/vb.htm" && context.Request.Url.Query == "?paratest=company")
            {
                body = "company=" + _brand;
            }
            else if (context.Request.Url.AbsolutePath == "/vb.htm" && context.Request.Url.Query == "?getalarmstatus")
            {
                body = "alarmstatus=" + AlarmStatus.ToString("x", CultureInfo.InvariantCulture);
            }
            else if (context.Request.Url.AbsolutePath == "/")
            {
                response.ContentType = "text/html";
                body = "<html><body><h1>" + _brand + " camera</h1></body></html>";
            }
            else
            {
                response.StatusCode = 404;
                body = "404 Not Found";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
