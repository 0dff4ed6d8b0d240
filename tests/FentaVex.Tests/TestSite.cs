using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CameraStub;
using FentaVex;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using Xunit;

// The VMS stand-in's configuration and environment are one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FentaVex.Tests
{
    /// <summary>
    /// A site file and a store file of a test's own, with camera stand-ins on free ports.
    /// </summary>
    internal sealed class TestSite : IDisposable
    {
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "fentavex-" + Guid.NewGuid());
        private readonly List<Camera> _cameras = new List<Camera>();
        private readonly List<HttpListener> _blankCameras = new List<HttpListener>();
        private readonly Dictionary<string, string> _siteCameras = new Dictionary<string, string>();

        public TestSite()
        {
            Directory.CreateDirectory(_directory);
            Configuration.Instance.SiteFile = Path.Combine(_directory, "site.xml");
            Configuration.Instance.StoreFile = Path.Combine(_directory, "store.xml");
            WriteSite();
        }

        public Camera StartCamera(string brand, string password, out string address)
        {
            int port = FreePort();
            Camera camera = new Camera(port, brand, "admin", password);
            camera.Start();
            _cameras.Add(camera);
            address = "http://127.0.0.1:" + port + "/";
            return camera;
        }

        /// <summary>
        /// A Torvonix camera whose alarm status has no value: it answers "alarmstatus=".
        /// </summary>
        public void StartBlankCamera(out string address)
        {
            address = "http://127.0.0.1:" + FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            _blankCameras.Add(listener);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        byte[] body = Encoding.ASCII.GetBytes(context.Request.Url.Query == "?paratest=company" ? "company=Torvonix" : "alarmstatus=");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // stopped
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Puts a camera on the site's recording server, with user name and password "admin".
        /// </summary>
        public void AddToSite(string name, string address, string enabled = "Yes")
        {
            _siteCameras.Add(name, string.Format("<camera name=\"{0}\" id=\"{1}\" address=\"{2}\" userName=\"admin\" password=\"admin\" enabled=\"{3}\" />",
                name, Guid.NewGuid(), address, enabled));
            WriteSite();
        }

        public void RemoveFromSite(string name)
        {
            _siteCameras.Remove(name);
            WriteSite();
        }

        /// <summary>
        /// The site's camera item of that name, as the VMS hands it out.
        /// </summary>
        public static Item SiteCamera(string name)
        {
            Item folder = Configuration.Instance.GetItem(EnvironmentManager.Instance.MasterSite).GetChildren()
                .Find(i => i.FQID.Kind == Kind.Camera);
            return folder.GetChildren().Find(i => i.Name == name);
        }

        /// <summary>
        /// Loads the plug-in as the VMS does in that environment, and initializes its item manager.
        /// </summary>
        public static FentaVexDefinition Load(EnvironmentType environment)
        {
            EnvironmentManager.Instance.EnvironmentType = environment;
            FentaVexDefinition definition = new FentaVexDefinition();
            definition.Init();
            definition.ItemNodes[0].ItemManager.Init();
            return definition;
        }

        /// <summary>
        /// The management client's part: opens the item's detail page, which stores the camera list.
        /// </summary>
        public static UserControl OpenDetailPage(ItemManager manager)
        {
            UserControl page = manager.GenerateDetailUserControl();
            manager.FillUserControl(manager.CurrentItem);
            return page;
        }

        public void Dispose()
        {
            foreach (Camera camera in _cameras)
            {
                camera.Stop();
            }
            foreach (HttpListener listener in _blankCameras)
            {
                listener.Close();
            }
            Directory.Delete(_directory, true);
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void WriteSite()
        {
            File.WriteAllText(Configuration.Instance.SiteFile, "<site name=\"Test site\" id=\"d3d80d51-6dc9-405f-820d-aeca02778414\">"
                + "<recordingServer name=\"Recorder\" id=\"3b1f2c5e-8d7a-4e6b-9c0d-1a2b3c4d5e6f\">"
                + string.Concat(_siteCameras.Values) + "</recordingServer></site>");
        }
    }
}
