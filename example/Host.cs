// Plays the VMS's part for the plug-in, as the VMS loads it (the VMS is not rebuilt):
//   Host.exe admin   [SITE [STORE]]  the management client: the plug-in item's detail page
//   Host.exe service [SITE [STORE]]  the event server: runs the background plug-in, prints its events
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Forms;
using FentaVex;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace Host
{
    /// <summary>
    /// Both modes load the plug-in through Load and differ only in what they drive afterwards: the
    /// management-client detail page, or the background plug-ins and their events.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // The site and store paths are set before either mode starts, because Configuration
            // reads these files on every call. With no second or third argument the example files
            // are used, so "Host.exe admin" reads example/site.xml and example/store.xml.
            Configuration.Instance.SiteFile = args.Length > 1 ? args[1] : "example/site.xml";
            Configuration.Instance.StoreFile = args.Length > 2 ? args[2] : "example/store.xml";
            // Any other first argument, or none at all, falls through to the usage message and
            // exit code 2.
            if (args.Length > 0 && args[0] == "admin")
            {
                RunAdmin();
                return 0;
            }
            if (args.Length > 0 && args[0] == "service")
            {
                RunService();
                return 0;
            }
            Console.Error.WriteLine("usage: Host.exe admin|service [SITE [STORE]]");
            return 2;
        }

        /// <summary>
        /// Loads the plug-in as the VMS does in that environment, and initializes its item manager.
        /// </summary>
        private static FentaVexDefinition Load(EnvironmentType environment)
        {
            // The environment type is set first, so it is already in place when the definition's
            // Init and the item manager's Init run.
            EnvironmentManager.Instance.EnvironmentType = environment;
            FentaVexDefinition definition = new FentaVexDefinition();
            definition.Init();
            // FentaVexDefinition.Init creates exactly one item node, so index 0 is that node.
            // Before Init the list is empty, and this index would throw.
            definition.ItemNodes[0].ItemManager.Init();
            return definition;
        }

        private static void RunAdmin()
        {
            FentaVexDefinition definition = Load(EnvironmentType.Administration);
            ItemManager manager = definition.ItemNodes[0].ItemManager;
            // The title reads CurrentItem.Name, so CurrentItem must already be set when Load
            // returns; if it is null, this line throws a NullReferenceException.
            Form form = new Form { Text = definition.Name + " - " + manager.CurrentItem.Name, ClientSize = new System.Drawing.Size(840, 530) };
            UserControl page = manager.GenerateDetailUserControl();
            page.Dock = DockStyle.Fill;
            Button save = new Button { Text = "Save", Dock = DockStyle.Bottom };
            save.Click += (sender, e) => manager.ValidateAndSaveUserControl();
            form.Controls.Add(page);
            // The button is added after the page, so it is docked to the bottom first and the
            // filled page takes the remaining space. In the reverse order the page would cover the
            // button.
            form.Controls.Add(save);
            // The item is filled in only after GenerateDetailUserControl has made the page it
            // writes into.
            manager.FillUserControl(manager.CurrentItem);
            // On closing, the page is released before its manager is closed. The definition itself
            // is closed only after Application.Run returns, which empties its node and plug-in
            // lists.
            form.FormClosing += (sender, e) =>
            {
                manager.ReleaseUserControl();
                manager.Close();
            };
            Application.Run(form);
            definition.Close();
        }

        private static void RunService()
        {
            FentaVexDefinition definition = Load(EnvironmentType.Service);
            ItemManager manager = definition.ItemNodes[0].ItemManager;
            // The event types are fetched once and captured by the receiver below, so PrintEvent
            // matches against this one snapshot. Each group line shows the count of all types, not
            // of that group's types.
            Collection<EventType> eventTypes = manager.GetKnownEventTypes(CultureInfo.CurrentCulture);
            foreach (EventGroup group in manager.GetKnownEventGroups(CultureInfo.CurrentCulture))
            {
                Console.WriteLine("event group {0}: {1} event types", group.Name, eventTypes.Count);
            }
            // The receiver is registered before any background plug-in's Init runs, so events sent
            // during Init are printed too.
            EnvironmentManager.Instance.RegisterReceiver(message => PrintEvent(message, eventTypes), MessageId.Server.NewEventCommand);
            // Only plug-ins that list Service among their targets are started. The same list is
            // closed after Enter, before the definition is closed.
            List<BackgroundPlugin> plugins = definition.BackgroundPlugins.FindAll(p => p.TargetEnvironments.Contains(EnvironmentType.Service));
            plugins.ForEach(p => p.Init());
            Console.WriteLine("running; press Enter to stop");
            Console.ReadLine();
            plugins.ForEach(p => p.Close());
            definition.Close();
        }

        /// <summary>
        /// One line an event: time, message, the known event type it matches, source, camera.
        /// </summary>
        private static void PrintEvent(VideoOS.Platform.Messaging.Message message, Collection<EventType> eventTypes)
        {
            // The cast requires every NewEventCommand to carry an AnalyticsEvent in Data; any
            // other data throws InvalidCastException.
            AnalyticsEvent analyticsEvent = (AnalyticsEvent)message.Data;
            EventHeader header = analyticsEvent.EventHeader;
            // The type is matched by message text. With no match, "unknown" stays; if several
            // types share the message, the last one in the list wins.
            string typeId = "unknown";
            foreach (EventType eventType in eventTypes)
            {
                if (eventType.Message == header.Message)
                {
                    typeId = eventType.ID.ToString();
                }
            }
            Console.WriteLine("{0:HH:mm:ss} {1} type={2} source={3} camera={4} ({5})", header.Timestamp, header.Message, typeId,
                header.Source.Name, analyticsEvent.Description, message.RelatedFQID.ObjectId);
        }
    }
}
