/*
 * Implements the VideoOS.Platform admin ItemManager for one configuration item that stores a list
 * of camera connection entries, and declares one event group with 26 start/stop event types. Init
 * loads the first stored item of the constructor's kind, or builds a new one.
 * GenerateDetailUserControl creates the detail control, and ReleaseUserControl drops it.
 * FillUserControl and ValidateAndSaveUserControl take the camera list the control returns and
 * flatten it into indexed string properties on CurrentItem. Each then deletes the stored copy and
 * saves it again. Most members check that both _userControl and CurrentItem are set before
 * touching them, and ClearUserControl nulls CurrentItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Data;

namespace FentaVex.Admin
{
    /// <summary>
    /// Manages a single stored item instead of a collection: CreateItem hands back CurrentItem, and
    /// the property layout written on save is the only persisted state besides the item itself.
    /// </summary>
    public class FentaVexItemManager : VideoOS.Platform.Admin.ItemManager
    {
        /// <summary>
        /// Shared by eventGroup and by the GroupID of every event type below, so all 26 event types
        /// fall under this one group.
        /// </summary>
        internal static Guid EventGroupId = new Guid("9b78dbbe-ab78-4da3-ac8f-5f982916e5dc");

        /// <summary>
        /// Non-null only between GenerateDetailUserControl and ReleaseUserControl. The fill, save
        /// and name methods check it for null and skip their control work when it is not set.
        /// </summary>
        private FentaVexUserControl _userControl;
        /// <summary>
        /// Kind filter for GetItems and GetItem. Init stamps new items with
        /// FentaVexDefinition.FentaVexKind, so a created item is found again only when this equals
        /// that kind.
        /// </summary>
        private Guid _kind;
        /// <summary>
        /// Built once per instance and returned by GetKnownEventGroups. Its ID is the static
        /// EventGroupId.
        /// </summary>
        internal VideoOS.Platform.Data.EventGroup eventGroup = new VideoOS.Platform.Data.EventGroup { ID = EventGroupId, Name = "FentaVex"};
                
        /// <summary>
        /// Event type IDs, paired as Start and Stop for each detection. The platform tells event
        /// types apart by these GUIDs, so changing a value makes it a different event type for
        /// anything that matches on ID.
        /// </summary>
        private Guid IdRegion_Enter_Start = new Guid("6668f309-9153-4aef-b5d8-64aab4ade47a");
        private Guid IdRegion_Enter_Stop = new Guid("6130e047-f029-4318-87ed-775e95659d3c");
        private Guid IdRegion_Exiting_Start = new Guid("0890a2a1-67f3-4b4d-8109-c3e6a7e07db7");
        private Guid IdRegion_Exiting_Stop = new Guid("24bac84a-92a9-41f0-8236-b2e4c1599e90");
        private Guid IdAdvanced_Motion_Detection_Start = new Guid("b5e08a0e-d5bd-4d4a-a910-77198fc53c9d");
        private Guid IdAdvanced_Motion_Detection_Stop = new Guid("ea9c3028-d47c-4f41-a848-6333a9264511");
        private Guid IdTamper_Detection_Start = new Guid("5e2b48fd-933e-4e74-829c-fcdfc9395c61");
        private Guid IdTamper_Detection_Stop = new Guid("b0860800-2f86-473b-9fb2-2e7d81b7d7f6");
        private Guid IdLine_Crossing1_Start = new Guid("0d630c31-d713-4c93-9947-c6fbf5160df4");
        private Guid IdLine_Crossing1_Stop = new Guid("5fc1793c-9edc-4444-8063-7cb469a5532b");
        private Guid IdLine_Crossing2_Start = new Guid("d67c8d2b-9df5-48a6-91f0-ec4a02b7af41");
        private Guid IdLine_Crossing2_Stop = new Guid("963c645e-8c74-4ec7-a21d-0c1cf0a33bb4");
        private Guid IdLine_Crossing3_Start = new Guid("e483cd28-131f-47c4-a604-d4dc06a25477");
        private Guid IdLine_Crossing3_Stop = new Guid("e3ec1d91-c5d8-440f-bd9b-75fd7fc5dfb7");
        private Guid IdLine_Crossing4_Start = new Guid("dd4133dd-2cbc-40ed-b9b5-7e5fffe4f9a5");
        private Guid IdLine_Crossing4_Stop = new Guid("635353b5-f225-4eba-aea3-e57eec22c110");
        private Guid IdLoitering_Start = new Guid("80e51909-14ab-414f-b7b1-0544d6906763");
        private Guid IdLoitering_Stop = new Guid("61628804-aa1c-4a62-9fac-d1395f85f544");
        private Guid IdHuman_Detection_Start = new Guid("13c33edb-db6c-4438-9926-243ef024c806");
        private Guid IdHuman_Detection_Stop = new Guid("7cb3b489-0b8f-4c6f-8943-bdadf34c8e50");
        private Guid IdPeople_Counting_Start = new Guid("615fc804-0acc-42d3-89c9-5dfb0176810b");
        private Guid IdPeople_Counting_Stop = new Guid("8eb7b994-902e-4842-83d8-3483cf71694b");
        private Guid IdObject_Left_Start = new Guid("79e5fafd-7185-43b9-9f29-ac2714c8bc08");
        private Guid IdObject_Left_Stop = new Guid("5f4b0cd5-e323-4536-93cf-9e54b81636ab");
        private Guid IdObject_Removed_Start = new Guid("77984b48-a924-414d-a141-686793784d7b");
        private Guid IdObject_Removed_Stop = new Guid("4de11194-a5c3-4c68-855f-79d2c8174c41");

        /// <summary>
        /// Only stores the kind. No item is loaded until Init runs.
        /// </summary>
        public FentaVexItemManager(Guid kind)
        {
            _kind = kind;
        }

        /// <summary>
        /// Takes the first stored item when any exist and ignores the rest. With none, it creates
        /// an item named "MS VCA" with a fresh ObjectId.
        /// </summary>
        public override void Init()
        {
            List<Item> items = GetItems();
            if (items.Count == 0)
            {
                // A new server Guid is generated on every call, so each created item carries a
                // distinct server identity as well as a distinct ObjectId.
                FQID f = new FQID(new ServerId("XPCO", "localhost", 80, Guid.NewGuid()));
                f.ObjectId = Guid.NewGuid();
                f.Kind = FentaVexDefinition.FentaVexKind;
                CurrentItem = new Item(f, "MS VCA");
                // Saved only when running in the Service environment. In other environments the
                // new item lives only in CurrentItem until a later save stores it.
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Service)
                {
                    Configuration.Instance.SaveItemConfiguration(FentaVexDefinition.FentaVexPluginId, CurrentItem);
                }
            }
            else
            {
                // Any further stored items of this kind are never selected by Init.
                CurrentItem = items[0];
            }
        }

        /// <summary>
        /// Nothing to release here. The detail control is detached in ReleaseUserControl.
        /// </summary>
        public override void Close()
        {
        }
        
        /// <summary>
        /// Returns a new collection each call, holding the same eventGroup instance.
        /// </summary>
        public override Collection<VideoOS.Platform.Data.EventGroup> GetKnownEventGroups(CultureInfo culture)
        {
            return new Collection<VideoOS.Platform.Data.EventGroup> { eventGroup};
        }

        /// <summary>
        /// Every event type names FentaVexKind as both its default source kind and its only source
        /// kind. Events can therefore only be tied to items of that kind.
        /// </summary>
        public override Collection<VideoOS.Platform.Data.EventType> GetKnownEventTypes(CultureInfo culture)
        {
            // Builds new EventType objects on every call. Each Message is the detection name
            // prefixed with "VCA ", and the entries list Start before Stop for each detection.
            return new Collection<VideoOS.Platform.Data.EventType>
            {                
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdRegion_Enter_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Region_Entrance_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdRegion_Enter_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Region_Entrance_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdRegion_Exiting_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Region_Exiting_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdRegion_Exiting_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Region_Exiting_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdAdvanced_Motion_Detection_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Advanced_Motion_Detection_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdAdvanced_Motion_Detection_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Advanced_Motion_Detection_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdTamper_Detection_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Tamper_Detection_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdTamper_Detection_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Tamper_Detection_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdLine_Crossing1_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Line_Crossing1_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdLine_Crossing1_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Line_Crossing1_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdLine_Crossing2_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Line_Crossing2_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdLine_Crossing2_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Line_Crossing2_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdLine_Crossing3_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Line_Crossing3_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdLine_Crossing3_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Line_Crossing3_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdLine_Crossing4_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Line_Crossing4_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdLine_Crossing4_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Line_Crossing4_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdLoitering_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Loitering_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdLoitering_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Loitering_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdHuman_Detection_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Human_Detection_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdHuman_Detection_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Human_Detection_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdPeople_Counting_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA People_Counting_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdPeople_Counting_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA People_Counting_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdObject_Left_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Object_Left_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdObject_Left_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Object_Left_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdObject_Removed_Start, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Object_Removed_Start",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
                new VideoOS.Platform.Data.EventType {GroupID = EventGroupId, ID = IdObject_Removed_Stop, DefaultSourceKind = FentaVexDefinition.FentaVexKind, Message = "VCA Object_Removed_Stop",
                    SourceKinds = new List<Guid> {FentaVexDefinition.FentaVexKind}},
            };
        }

        /// <summary>
        /// Creates a new control on every call and subscribes the base-class handler to its change
        /// event. ReleaseUserControl is what unsubscribes it.
        /// </summary>
        public override UserControl GenerateDetailUserControl()
        {
       
            _userControl = new FentaVexUserControl();
            _userControl.ConfigurationChangedByUser += ConfigurationChangedByUserHandler;
            return _userControl;
        }

        /// <summary>
        /// Unsubscribes before dropping the reference so the released control no longer raises into
        /// this manager. Later fill and save calls then skip their control work.
        /// </summary>
        public override void ReleaseUserControl()
        {
            if (_userControl != null)
            {
                _userControl.ConfigurationChangedByUser -= ConfigurationChangedByUserHandler;
                _userControl = null;
            }
        }

        /// <summary>
        /// Nulling CurrentItem makes FillUserControl and ValidateAndSaveUserControl no-ops until
        /// CurrentItem is set again, for example by Init.
        /// </summary>
        public override void ClearUserControl()
        {
            CurrentItem = null;
            if (_userControl != null)
            {
                _userControl.ClearContent();
            }
        }

        /// <summary>
        /// Works on CurrentItem, and does nothing unless both the control and CurrentItem are set.
        /// </summary>
        public override void FillUserControl(Item item)
        {
            if (_userControl != null && CurrentItem != null)
            {
                // CurrentItem is rebuilt first, then the stored copy is deleted and saved again
                // below. If FillContent throws, the stored copy is left as it was.
                List<Item> cameras = _userControl.FillContent(CurrentItem);
                // Layout example with two cameras: IPCNum "2", then IPCAddress_0, IPCUserName_0,
                // IPCPassword_0 and IPCFQID_0, then the same four with _1, for nine properties in
                // all. An empty list leaves only IPCNum "0".
                if (cameras.Count > 0)
                {
                    // Clearing first drops entries left from a longer earlier list. Going from
                    // three cameras to one leaves no IPCAddress_2 behind, and readers rely on
                    // IPCNum for the bound.
                    CurrentItem.Properties.Clear();
                    int count = cameras.Count;
                    CurrentItem.Properties.Add("IPCNum", count.ToString());
                    for (int i = 0; i < count; i++)
                    {
                        // Each list entry must carry Address, UserName and Password properties. A
                        // missing one makes the indexer throw KeyNotFoundException partway
                        // through, before the delete below.
                        CurrentItem.Properties.Add("IPCAddress_" + i.ToString(), cameras[i].Properties["Address"]);
                        CurrentItem.Properties.Add("IPCUserName_" + i.ToString(), cameras[i].Properties["UserName"]);
                        CurrentItem.Properties.Add("IPCPassword_" + i.ToString(), cameras[i].Properties["Password"]);
                        // The FQID is stored as its XML text so it fits in a string property.
                        CurrentItem.Properties.Add("IPCFQID_" + i.ToString(), cameras[i].FQID.ToXmlNode().OuterXml);
                    }
                }
                else
                {
                    // Any previous camera entries are removed along with the old count.
                    CurrentItem.Properties.Clear();
                    CurrentItem.Properties.Add("IPCNum", "0");
                }
                // The stored entry is replaced: deleted, then saved again from CurrentItem.
                Configuration.Instance.DeleteItemConfiguration(FentaVexDefinition.FentaVexPluginId, CurrentItem);
                Configuration.Instance.SaveItemConfiguration(FentaVexDefinition.FentaVexPluginId, CurrentItem);

            }
        }

        /// <summary>
        /// Every add dialog is accepted without checking its content.
        /// </summary>
        public override bool ValidateAddUserControl(UserControl addUserControl)
        {
            return true;
        }

        /// <summary>
        /// The name comes from the control's DisplayName. With no control it returns an empty
        /// string.
        /// </summary>
        public override string GetItemName()
        {
            if (_userControl != null)
            {
                return _userControl.DisplayName;
            }
            return "";
        }

        /// <summary>
        /// The passed name is not stored anywhere.
        /// </summary>
        public override void SetItemName(string name)
        {
        }

        /// <summary>
        /// Same rebuild, delete and save sequence as FillUserControl, but fed from UpdateItem. The
        /// property layout must stay identical in both places, or saved and loaded data will
        /// disagree.
        /// </summary>
        public override bool ValidateAndSaveUserControl()
        {
            // Saves nothing and still returns true when CurrentItem or the control is null.
            if (CurrentItem != null)
            {
                if (_userControl != null)
                {                    
                    // The control's UpdateItem list has the same requirement as FillContent: each
                    // entry needs Address, UserName and Password properties, or the indexer throws
                    // before the delete and save run.
                    List<Item> cameras = _userControl.UpdateItem(CurrentItem);
                    if (cameras.Count > 0)
                    {
                        CurrentItem.Properties.Clear();
                        int count = cameras.Count;
                        CurrentItem.Properties.Add("IPCNum", count.ToString());
                        for (int i = 0; i < count; i++)
                        {
                            CurrentItem.Properties.Add("IPCAddress_" + i.ToString(), cameras[i].Properties["Address"]);
                            CurrentItem.Properties.Add("IPCUserName_" + i.ToString(), cameras[i].Properties["UserName"]);
                            CurrentItem.Properties.Add("IPCPassword_" + i.ToString(), cameras[i].Properties["Password"]);
                            CurrentItem.Properties.Add("IPCFQID_" + i.ToString(), cameras[i].FQID.ToXmlNode().OuterXml);
                        }
                    }
                    else
                    {
                        CurrentItem.Properties.Clear();
                        CurrentItem.Properties.Add("IPCNum", "0");
                    }
                    // If the delete or save throws, the exception leaves this method and no true
                    // is returned.
                    Configuration.Instance.DeleteItemConfiguration(FentaVexDefinition.FentaVexPluginId, CurrentItem);
                    Configuration.Instance.SaveItemConfiguration(FentaVexDefinition.FentaVexPluginId, CurrentItem);
                }
            }
            // True is returned whenever the method completes, with no check of the entered values.
            return true;
        }

        /// <summary>
        /// Both overloads return the single item from Init instead of building one, so parentItem,
        /// suggestedFQID and any add control do not affect the result. The result is null after
        /// ClearUserControl.
        /// </summary>
        public override Item CreateItem(Item parentItem, FQID suggestedFQID)
        {
            return CurrentItem;
        }

        public override Item CreateItem(Item parentItem, FQID suggestedFQID, UserControl addUserControl)
        {
            return CurrentItem;
        }

        /// <summary>
        /// Removes only the stored copy. CurrentItem still refers to the item, and a later save can
        /// store it again.
        /// </summary>
        public override void DeleteItem(Item item)
        {
            if (item != null)
            {
                Configuration.Instance.DeleteItemConfiguration(FentaVexDefinition.FentaVexPluginId, item);
            }
        }

        /// <summary>
        /// A null parent asks for the plugin's items of _kind without a parent filter.
        /// </summary>
        public override List<Item> GetItems()
        {
            return VideoOS.Platform.Configuration.Instance.GetItemConfigurations(FentaVexDefinition.FentaVexPluginId, null, _kind);
        }

        public override List<Item> GetItems(Item parentItem)
        {
            return Configuration.Instance.GetItemConfigurations(FentaVexDefinition.FentaVexPluginId, parentItem, _kind);
        }

        /// <summary>
        /// Lookup uses only the ObjectId of the FQID, with this plugin id and _kind. A null fqid
        /// throws NullReferenceException here.
        /// </summary>
        public override Item GetItem(FQID fqid)
        {
            return Configuration.Instance.GetItemConfiguration(FentaVexDefinition.FentaVexPluginId, _kind, fqid.ObjectId);
        }

        /// <summary>
        /// Reports Ok for every item, whatever its stored properties hold.
        /// </summary>
        public override OperationalState GetOperationalState(Item item)
        {
            return OperationalState.Ok;
        }

        /// <summary>
        /// Every command name is accepted as valid.
        /// </summary>
        public override bool IsContextMenuValid(string command)
        {
            return true;
        }
    }
}
