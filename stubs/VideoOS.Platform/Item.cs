// Stand-in for the VMS plug-in SDK (VideoOS.Platform): items, their FQIDs and the enums that the
// plug-in uses. Only what the plug-in, its host example and its tests call is here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace VideoOS.Platform
{
    public enum EnvironmentType
    {
        Administration,
        Service
    }

    public enum HasChildren
    {
        No,
        Yes
    }

    /// <summary>
    /// The kinds of the VMS's own items.
    /// </summary>
    public static class Kind
    {
        public static readonly Guid Camera = new Guid("beaa7de4-f0bb-45e0-ac7b-64c61afed550");
        public static readonly Guid Server = new Guid("327c8648-cc96-4754-9eba-62076a39a8a3");
    }

    /// <summary>
    /// Names one server of the VMS.
    /// </summary>
    public class ServerId
    {
        public ServerId(string serverType, string host, int port, Guid id)
        {
            ServerType = serverType;
            Host = host;
            Port = port;
            Id = id;
        }

        public string ServerType { get; private set; }
        public string Host { get; private set; }
        public int Port { get; private set; }
        public Guid Id { get; private set; }
    }

    /// <summary>
    /// Fully qualified ID of an item: the server it lives on, its parent, its own ID and its kind.
    /// </summary>
    public class FQID
    {
        public FQID(ServerId serverId)
        {
            ServerId = serverId;
        }

        /// <summary>
        /// Reads the XML that ToXmlNode writes.
        /// </summary>
        public FQID(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement root = doc.DocumentElement;
            XmlElement server = (XmlElement)root.SelectSingleNode("ServerId");
            ServerId = new ServerId(server.GetAttribute("Type"), server.GetAttribute("Host"),
                int.Parse(server.GetAttribute("Port"), CultureInfo.InvariantCulture), new Guid(server.GetAttribute("Id")));
            ParentId = new Guid(root.SelectSingleNode("ParentId").InnerText);
            ObjectId = new Guid(root.SelectSingleNode("ObjectId").InnerText);
            Kind = new Guid(root.SelectSingleNode("Kind").InnerText);
        }

        public ServerId ServerId { get; set; }
        public Guid ParentId { get; set; }
        public Guid ObjectId { get; set; }
        public Guid Kind { get; set; }

        public XmlNode ToXmlNode()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("FQID");
            XmlElement server = doc.CreateElement("ServerId");
            server.SetAttribute("Type", ServerId.ServerType);
            server.SetAttribute("Host", ServerId.Host);
            server.SetAttribute("Port", ServerId.Port.ToString(CultureInfo.InvariantCulture));
            server.SetAttribute("Id", ServerId.Id.ToString());
            root.AppendChild(server);
            AddElement(root, "ParentId", ParentId);
            AddElement(root, "ObjectId", ObjectId);
            AddElement(root, "Kind", Kind);
            doc.AppendChild(root);
            return root;
        }

        private static void AddElement(XmlElement parent, string name, Guid value)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            element.InnerText = value.ToString();
            parent.AppendChild(element);
        }
    }

    /// <summary>
    /// One configuration item: a site, a server, a camera, a folder or a plug-in's own item.
    /// </summary>
    public class Item
    {
        private readonly List<Item> _children = new List<Item>();

        public Item()
        {
            Properties = new Dictionary<string, string>();
        }

        public Item(FQID fqid, string name) : this()
        {
            FQID = fqid;
            Name = name;
        }

        public FQID FQID { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Add throws on a key that is already there.
        /// </summary>
        public Dictionary<string, string> Properties { get; private set; }

        public HasChildren HasChildren
        {
            get { return _children.Count > 0 ? HasChildren.Yes : HasChildren.No; }
        }

        public List<Item> GetChildren()
        {
            return new List<Item>(_children);
        }

        internal void AddChild(Item child)
        {
            _children.Add(child);
        }
    }
}
