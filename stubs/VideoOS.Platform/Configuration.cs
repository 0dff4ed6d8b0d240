// Stand-in for the VMS plug-in SDK (VideoOS.Platform): the VMS configuration. The site (recording
// servers and their cameras) is read from a site file, and plug-in item configurations are kept in
// a store file. Both are read on every call and the store is written on every save or delete, so
// that a management-client process and an event-server process share them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace VideoOS.Platform
{
    public class Configuration
    {
        public static readonly Configuration Instance = new Configuration();

        private Configuration()
        {
            SiteFile = "site.xml";
            StoreFile = "store.xml";
        }

        /// <summary>
        /// The site: &lt;site name id&gt; holding &lt;recordingServer name id&gt; elements, each holding
        /// &lt;camera name id address userName password enabled&gt; elements.
        /// </summary>
        public string SiteFile { get; set; }

        /// <summary>
        /// Where plug-in item configurations are kept; made on the first save.
        /// </summary>
        public string StoreFile { get; set; }

        /// <summary>
        /// Finds the site or one of its folders, servers or cameras; null when the site has none
        /// with that ID and kind.
        /// </summary>
        public Item GetItem(FQID fqid)
        {
            Item site = ReadSite();
            List<Item> items = new List<Item> { site };
            foreach (Item child in site.GetChildren())
            {
                items.Add(child);
                items.AddRange(child.GetChildren());
            }
            return items.Find(i => i.FQID.ObjectId == fqid.ObjectId && i.FQID.Kind == fqid.Kind);
        }

        /// <summary>
        /// The site item. Its children are one camera folder holding every camera, and each
        /// recording server holding its own cameras.
        /// </summary>
        internal Item ReadSite()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(SiteFile);
            XmlElement root = doc.DocumentElement;
            Guid siteId = new Guid(root.GetAttribute("id"));
            ServerId siteServer = new ServerId("XPCO", "localhost", 80, siteId);
            Item site = new Item(new FQID(siteServer) { ObjectId = siteId, Kind = Kind.Server }, root.GetAttribute("name"));
            Item cameraFolder = new Item(new FQID(siteServer) { ParentId = siteId, ObjectId = Kind.Camera, Kind = Kind.Camera }, "Cameras");
            site.AddChild(cameraFolder);
            foreach (XmlElement server in root.SelectNodes("recordingServer"))
            {
                Guid serverId = new Guid(server.GetAttribute("id"));
                ServerId recorder = new ServerId("XPCORS", "localhost", 7563, serverId);
                Item serverItem = new Item(new FQID(recorder) { ParentId = siteId, ObjectId = serverId, Kind = Kind.Server }, server.GetAttribute("name"));
                site.AddChild(serverItem);
                foreach (XmlElement camera in server.SelectNodes("camera"))
                {
                    FQID fqid = new FQID(recorder) { ParentId = serverId, ObjectId = new Guid(camera.GetAttribute("id")), Kind = Kind.Camera };
                    Item cameraItem = new Item(fqid, camera.GetAttribute("name"));
                    cameraItem.Properties.Add("Address", camera.GetAttribute("address"));
                    cameraItem.Properties.Add("UserName", camera.GetAttribute("userName"));
                    cameraItem.Properties.Add("Password", camera.GetAttribute("password"));
                    cameraItem.Properties.Add("Enabled", camera.GetAttribute("enabled"));
                    serverItem.AddChild(cameraItem);
                    cameraFolder.AddChild(cameraItem);
                }
            }
            return site;
        }

        /// <summary>
        /// Stores the item under the plug-in, replacing the stored item with the same ID.
        /// </summary>
        public void SaveItemConfiguration(Guid pluginId, Item item)
        {
            XmlDocument store = ReadStore();
            RemoveStored(store, pluginId, item.FQID.ObjectId);
            XmlElement element = store.CreateElement("item");
            element.SetAttribute("plugin", pluginId.ToString());
            element.SetAttribute("name", item.Name);
            element.AppendChild(store.ImportNode(item.FQID.ToXmlNode(), true));
            foreach (KeyValuePair<string, string> property in item.Properties)
            {
                XmlElement p = store.CreateElement("property");
                p.SetAttribute("key", property.Key);
                p.SetAttribute("value", property.Value);
                element.AppendChild(p);
            }
            store.DocumentElement.AppendChild(element);
            store.Save(StoreFile);
        }

        public void DeleteItemConfiguration(Guid pluginId, Item item)
        {
            XmlDocument store = ReadStore();
            RemoveStored(store, pluginId, item.FQID.ObjectId);
            store.Save(StoreFile);
        }

        /// <summary>
        /// The plug-in's stored items of the kind; a null parent gives them at every level.
        /// </summary>
        public List<Item> GetItemConfigurations(Guid pluginId, Item parentItem, Guid kind)
        {
            return StoredItems(pluginId).FindAll(i => i.FQID.Kind == kind
                && (parentItem == null || i.FQID.ParentId == parentItem.FQID.ObjectId));
        }

        public Item GetItemConfiguration(Guid pluginId, Guid kind, Guid objectId)
        {
            return StoredItems(pluginId).Find(i => i.FQID.Kind == kind && i.FQID.ObjectId == objectId);
        }

        private List<Item> StoredItems(Guid pluginId)
        {
            List<Item> items = new List<Item>();
            foreach (XmlElement element in Stored(ReadStore(), pluginId))
            {
                Item item = new Item(new FQID(element.SelectSingleNode("FQID").OuterXml), element.GetAttribute("name"));
                foreach (XmlElement p in element.SelectNodes("property"))
                {
                    item.Properties.Add(p.GetAttribute("key"), p.GetAttribute("value"));
                }
                items.Add(item);
            }
            return items;
        }

        private XmlDocument ReadStore()
        {
            XmlDocument store = new XmlDocument();
            if (File.Exists(StoreFile))
            {
                store.Load(StoreFile);
            }
            else
            {
                store.AppendChild(store.CreateElement("items"));
            }
            return store;
        }

        private static List<XmlElement> Stored(XmlDocument store, Guid pluginId)
        {
            List<XmlElement> elements = new List<XmlElement>();
            foreach (XmlElement element in store.DocumentElement.SelectNodes("item"))
            {
                if (element.GetAttribute("plugin") == pluginId.ToString())
                {
                    elements.Add(element);
                }
            }
            return elements;
        }

        private static void RemoveStored(XmlDocument store, Guid pluginId, Guid objectId)
        {
            foreach (XmlElement element in Stored(store, pluginId))
            {
                if (new FQID(element.SelectSingleNode("FQID").OuterXml).ObjectId == objectId)
                {
                    store.DocumentElement.RemoveChild(element);
                }
            }
        }
    }
}
