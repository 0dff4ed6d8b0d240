// Stand-in for the VMS plug-in SDK (VideoOS.Platform): the base classes of a plug-in. The VMS
// creates the plug-in definition, takes the item manager of each item node and runs each
// background plug-in in the environments it targets.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Forms;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.Data;

namespace VideoOS.Platform
{
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract List<ItemNode> ItemNodes { get; }
        public abstract List<BackgroundPlugin> BackgroundPlugins { get; }
    }

    /// <summary>
    /// One kind of plug-in item in the management client's tree, with the manager of its items.
    /// </summary>
    public class ItemNode
    {
        public ItemNode(Guid kind, string name, ItemManager itemManager)
        {
            Kind = kind;
            Name = name;
            ItemManager = itemManager;
        }

        public Guid Kind { get; private set; }
        public string Name { get; private set; }
        public ItemManager ItemManager { get; private set; }
    }
}

namespace VideoOS.Platform.Admin
{
    public enum OperationalState
    {
        Ok
    }

    /// <summary>
    /// Keeps one kind of plug-in item and its detail page in the management client.
    /// </summary>
    public abstract class ItemManager
    {
        public Item CurrentItem { get; set; }

        public abstract void Init();
        public abstract void Close();
        public abstract Collection<EventGroup> GetKnownEventGroups(CultureInfo culture);
        public abstract Collection<EventType> GetKnownEventTypes(CultureInfo culture);
        public abstract UserControl GenerateDetailUserControl();
        public abstract void ReleaseUserControl();
        public abstract void ClearUserControl();
        public abstract void FillUserControl(Item item);
        public abstract bool ValidateAddUserControl(UserControl addUserControl);
        public abstract string GetItemName();
        public abstract void SetItemName(string name);
        public abstract bool ValidateAndSaveUserControl();
        public abstract Item CreateItem(Item parentItem, FQID suggestedFQID);
        public abstract Item CreateItem(Item parentItem, FQID suggestedFQID, UserControl addUserControl);
        public abstract void DeleteItem(Item item);
        public abstract List<Item> GetItems();
        public abstract List<Item> GetItems(Item parentItem);
        public abstract Item GetItem(FQID fqid);
        public abstract OperationalState GetOperationalState(Item item);
        public abstract bool IsContextMenuValid(string command);

        /// <summary>
        /// The detail page raises this when the user changes the item. This host keeps no unsaved
        /// state: the Save button stores the page as it is.
        /// </summary>
        protected void ConfigurationChangedByUserHandler(object sender, EventArgs e)
        {
        }
    }
}

namespace VideoOS.Platform.Background
{
    /// <summary>
    /// Work that the VMS runs in the environments the plug-in targets, from Init to Close.
    /// </summary>
    public abstract class BackgroundPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract List<EnvironmentType> TargetEnvironments { get; }
    }
}
