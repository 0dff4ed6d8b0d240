using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Data;
using System.IO;
using System.Net;
using System.Threading;

namespace FentaVex.Background
{
    /// <summary>
    /// This class defines the BackgroundPlugin to use as a starting point for when using the BackgroundPlugin + configuration.
    /// 
    /// It is recommended to keep this Plugin light - when heavy processing has to be done then remember the
    /// the recommendations in the documentation - e.g. starting own thread.
    /// 
    /// Notice that configuration and runtime access like MessageCommunication is using same concepts as the Component plug-in types.
    /// </summary>
    public class FentaVexBackgroundPlugin : BackgroundPlugin
    {
        private bool _stop = false;
        private Thread _thread = null;
        // Per camera FQID, the alarm bits that got a start event and were still set at the last poll.
        private Dictionary<string, long> _started = new Dictionary<string, long>();

        public override Guid Id
        {
            get { return FentaVexDefinition.FentaVexBackgroundPlugin; }
        }

        public override string Name
        {
            get { return "FentaVex BackgroundPlugin"; }
        }

        /// <summary>
        /// Called when to initialize the plugin - starting threads or TCP listeners.
        /// </summary>
        public override void Init()
        {
            //This is an example of starting a background thread, for heavy or mainly asynchronous tasks
            _stop = false;
            // All polling runs on this dedicated thread, so the slow HTTP calls never block Init.
            _thread = new Thread(Run);
            _thread.Name = "FentaVex Background Thread";
            _thread.Start();
        }

        /// <summary>
        /// Called when to close down the plugin - no configuration available at this point.
        /// </summary>
        public override void Close()
        {
            // This one is called, if the plugin is unloaded as there are no more services, who need it

            //Example of how to stop the background thread - here a simple flag to let it do its own shutdown.
            _stop = true;
        }

        /// <summary>
        /// Return the list of environments where the plug-in should run.
        /// </summary>
        public override List<EnvironmentType> TargetEnvironments
        {
            get
            {   
                // The plug-in loads only in the Event Server service environment, where events are
                // sent via NewEventCommand.
                return new List<EnvironmentType>() { EnvironmentType.Service };
            }
        }




        /// <summary>
        /// Background thread example
        /// </summary>
        private void Run()
        {
            EnvironmentManager.Instance.Log(false, "FentaVex background thread", "Now starting...", null);
            
            // _stop is cleared in Init and set in Close. One full VCADetection pass completes
            // before the flag is checked again, and that pass can take the HTTP time of every
            // camera twice plus 500 ms.
            while (_stop == false)
            {
                
                // 결과를 넣기 위해 VCA Plugin Item을 수집한다.
                // GetItemConfiguration() Method 의 두번째 파라메타에 null 을 넣으면 모든 리소스가 전체집합으로 들어간다.
                // 따라서 아이템리스트를 쿼리할때에는 꼭 쿼리 필터링을 선언할 수 있게 해준다.
                List<Item> pluginItems = Configuration.Instance.GetItemConfigurations(FentaVexDefinition.FentaVexPluginId, null, FentaVexDefinition.FentaVexKind);
                // pluginItems.Count is evaluated before the null test, so a null list would throw
                // before the null check is ever reached.
                if (pluginItems.Count == 0 || pluginItems == null)
                {
                    EnvironmentManager.Instance.Log(false, "FentaVex background thread", "VCA UserControl is none!!!", null);
                    Thread.Sleep(500);
                }
                else
                {
                    // Only the first configured plug-in item is polled, and only if it has at
                    // least camera index 0 configured. Without this key the loop idles for 500 ms.
                    if(pluginItems[0].Properties.ContainsKey("IPCFQID_0") == true)
                    {
                        VCADetection(pluginItems[0]);
                    }
                    else
                        Thread.Sleep(500);
                    pluginItems.Clear();
                }
            }
            EnvironmentManager.Instance.Log(false, "FentaVex background thread", "Now stopping...", null);
            // Run clears the field itself on exit. Close only sets the flag and does not wait for
            // the thread to finish.
            _thread = null;
        }
        
        private string GetIpcAlarm(string Url, string UserName, string Password)
        {
            try
            {
                HttpWebRequest httpWebRequestObject = WebRequest.Create(Url) as HttpWebRequest;
                httpWebRequestObject.Credentials = new NetworkCredential(UserName, Password);

                //Response를 들어 WebRequest의 GetResponse 메소드를 호출합니다.
                using (HttpWebResponse httpWebResponseObject = httpWebRequestObject.GetResponse() as HttpWebResponse)
                {
                    //httpWebResponseObject.GetResponseStream 메소드를 호출해 응답 스트림 데이터를 System.IO.StreamReader 개체에 넣습니다.
                    StreamReader stmReaderObj = new StreamReader(httpWebResponseObject.GetResponseStream());

                    //응답 스트림으로 부터 문서 데이터 전체를 읽어옵니다.
                    return stmReaderObj.ReadToEnd();
                }
            }
            catch
            {
                // "F" marks a failed request. The caller compares the result against this exact
                // string, so a camera whose whole reply is "F" is treated as unreachable.
                return "F";
            }
        }
        private void VCASendMessage(string message, Item item, string customTag, string CameraFQID)
        {
            // The camera item is used only for the event description. CameraFQID must be non-null
            // here, because new FQID(CameraFQID) runs before the null check below.
            Item cameraItem = Configuration.Instance.GetItem(new FQID(CameraFQID));
            // 디바이스 이벤트에 대한 메시지를 전달하기 위해 Type 형으로 EventHeader를 선언하여 메시지에 넣을 수 있으나 아이템으로부터 메시지가 보내지는 것 같은
            // 착각을 일으킬수 있다.
            // 따라서 Item 또는 디바이스 Base Type 형으로 EventHeader를 선언하여 메시지에 넣어서 전송한다.
            // 귀찮아서 Class와 Type에 "Operational"과 "Power" 같은 것들을 넣어놨지만 전혀 관계가 없다.(하지만 안에 넣어은 Value와 읽는 방식이 같아야 한다.)
            EventHeader eventHeader = new EventHeader
            {
                ID = System.Guid.NewGuid(),
                Class = "Operational",
                Type = "Power",
                Timestamp = System.DateTime.Now,
                Message = message,
                Name = item.Name,
                Source = new EventSource
                {
                    FQID = item.FQID,
                    Name = item.Name
                },
                CustomTag = customTag
            };
            AnalyticsEvent analyticsEvent = new AnalyticsEvent
            {
                EventHeader = eventHeader,
                Description = cameraItem.Name
            };
            if (CameraFQID != null)
            {
                analyticsEvent.ReferenceList = new ReferenceList();
                analyticsEvent.ReferenceList.Add(new Reference
                {
                    FQID = new FQID(CameraFQID)
                });
            }
            // RelatedFQID and the reference both point at the camera, while the event source is
            // the plug-in item. This is how the event gets associated with the camera.
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.Server.NewEventCommand)
            {
                Data = analyticsEvent,
                RelatedFQID = new FQID(CameraFQID)
            });
        }

        private void VCADetection(Item VCAPlugin)
        {
            // IPCNum sets how many "IPCAddress_i", "IPCUserName_i", "IPCPassword_i" and
            // "IPCFQID_i" entries must exist, indexed from 0. A missing key, or an IPCNum value
            // that is not an integer, throws.
            int IPCNum = int.Parse(VCAPlugin.Properties["IPCNum"]);
            string[] IPCAddress = new string[IPCNum];
            string[] IPCUserName = new string[IPCNum];
            string[] IPCPassword = new string[IPCNum];
            string[] IPCFQID = new string[IPCNum];
            long[] AlarmN = new long[IPCNum];

            long[] VCA_Flag = new long[IPCNum];

            // NVR Ip Camera의 VCA 정보를 Server로 가져옴    
            for (int i = 0; i < IPCNum; i++)
            {
                VCA_Flag[i] = 0;
                IPCAddress[i] = VCAPlugin.Properties["IPCAddress_" + i];
                IPCUserName[i] = VCAPlugin.Properties["IPCUserName_" + i];
                IPCPassword[i] = VCAPlugin.Properties["IPCPassword_" + i];
                IPCFQID[i] = VCAPlugin.Properties["IPCFQID_" + i];
                string reVCA_Info = GetIpcAlarm(IPCAddress[i] + "vb.htm?getalarmstatus", IPCUserName[i], IPCPassword[i]);
                string hexStatus = "";
                if (reVCA_Info == "F")
                {
                    EnvironmentManager.Instance.Log(false, "FentaVex background thread", "Connection lost to camera... IP = " + VCAPlugin.Properties["IPCAddress_" + i], null);
                    // A failed poll counts as "no alarms" (0). In the second poll this makes every
                    // alarm flagged in this pass send a stop event.
                    AlarmN[i] = 0;
                }
                else
                {
                    // Only the text after the last '=' is parsed. A response without '=' gives
                    // LastIndexOf -1, so the whole body is scanned for hex characters.
                    reVCA_Info = reVCA_Info.Substring(reVCA_Info.LastIndexOf("=") + 1);

                    foreach (char ch in reVCA_Info)
                    {
                        // 48..57 are the character codes for '0'..'9' and 97..102 are 'a'..'f'.
                        // Uppercase hex digits are dropped, so a camera that answers in uppercase
                        // yields a different number.
                        if (ch >= 48 && ch <= 57 || ch >= 97 && ch <= 102)
                        {
                            hexStatus += ch;
                        }
                    }
                    // Only the characters 0-9 and lowercase a-f are kept, so "alarmstatus=0x1A00"
                    // with a lowercase x keeps "01a00" and parses as 0x1a00 = 6656. If nothing
                    // survives the filter, the status counts as no alarms (0).
                    AlarmN[i] = hexStatus == "" ? 0 : Convert.ToInt64(hexStatus, 16);
                }
            }
            
            List<string> AllCameraFQIDList = AllCameraFQID();          // 모든 카메라 목록 수집
            // 설정된 VCA 리스트 중 있는 것만 검수하고 Stop Flag를 설정한다.
            for(int i=0; i<IPCNum; i++)
            {
                // FQIDs are matched as XML strings, so the stored value must serialize exactly the
                // way AllCameraFQID builds it. Cameras that do not match are skipped, and their
                // VCA_Flag stays 0.
                if(AllCameraFQIDList.Contains(IPCFQID[i]) == true)   // Camera List 에 있으면 실행
                {
                    // Only bits not started in an earlier pass get a start event. The flag mask
                    // records those and the earlier ones, and VCAStop sends a stop event only for
                    // bits set here, so each stop is paired with one start.
                    long started;
                    _started.TryGetValue(IPCFQID[i], out started);
                    VCA_Flag[i]=VCAStart(AlarmN[i] & ~started, VCAPlugin, IPCFQID[i]) | started >> 11;
                }
            }

            // This delay separates the first poll from the second. An alarm that is set in the
            // first poll and cleared within this gap produces a start and a matching stop in the
            // same pass.
            Thread.Sleep(500);

            // NVR Ip Camera의 VCA 정보를 Server로 가져옴    
            for (int i = 0; i < IPCNum && VCAPlugin.Properties.ContainsKey("IPCAddress_"+i) == true; i++)
            {
                string reVCA_Info = GetIpcAlarm(IPCAddress[i] + "vb.htm?getalarmstatus", IPCUserName[i], IPCPassword[i]);
                string hexStatus = "";
                if (reVCA_Info == "F")
                {
                    EnvironmentManager.Instance.Log(false, "FentaVex background thread", "Connection lost to camera... IP = " + VCAPlugin.Properties["IPCAddress_" + i], null);
                    // A camera that cannot be reached on the second poll has all of its flagged
                    // alarms reported as stopped.
                    AlarmN[i] = 0;
                }
                else
                {
                    reVCA_Info = reVCA_Info.Substring(reVCA_Info.LastIndexOf("=") + 1);

                    foreach (char ch in reVCA_Info)
                    {
                        if (ch >= 48 && ch <= 57 || ch >= 97 && ch <= 102)
                        {
                            hexStatus += ch;
                        }
                    }
                    AlarmN[i] = hexStatus == "" ? 0 : Convert.ToInt64(hexStatus, 16);
                }
                if (AllCameraFQIDList.Contains(IPCFQID[i]) == true)   // Camera List 에 있으면 실행
                {
                    // VCA를 검사하여 경보가 중지한 것을 전송한다.
                    VCAStop(AlarmN[i], VCAPlugin, IPCFQID[i], VCA_Flag[i]);
                    _started[IPCFQID[i]] = AlarmN[i] & VCA_Flag[i] << 11;
                }
            }
        }
        
        private long VCAStart(long AlarmN, Item VCA_Plugin, string CameraFQID)
        {
            long VCA_Flag = 0;
            string Detection_Type = "";
            string message = "";
            Item SourceItem = new Item();
            string customTag = "";
            // VCA 정보를 검사한다. 
            // get된 Alarm을 Bit로 쪼개어 각 비트의 값이 1이면 경보가 발생한 것이다.
            if ((AlarmN >> 11 & (int)(Math.Pow(2, 16) - 1)) > 0) // VCA 정보 체크를 0 인지 아닌지로 함.
            {
                if ((AlarmN >> 11 & 1) == 1)
                {
                    // The flag bit is the alarm bit minus 11, so status bit 11 maps to flag bit 0
                    // (value 1). Status bits 23 and 24 are never examined, so flag bits 12 and 13
                    // stay clear.
                    VCA_Flag += 1;
                    Detection_Type += "Intrusion_Enter_Start/";
                    message = "VCA Region_Entrance_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-11</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                if ((AlarmN >> 13 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 2);
                    Detection_Type += "Loitering_Start/";
                    message = "VCA Loitering_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-13</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }

                if ((AlarmN >> 14 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 3);
                    Detection_Type += "Advanced_Motion_Detection_Start/";
                    message = "VCA Advanced_Motion_Detection_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-14</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                if ((AlarmN >> 15 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 4);
                    Detection_Type += "Line_Crossing1_Start/";
                    message = "VCA Line_Crossing1_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-15</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                if ((AlarmN >> 16 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 5);
                    Detection_Type += "Tamper_Detection_Start/";
                    message = "VCA Tamper_Detection_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-16</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                if ((AlarmN >> 17 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 6);
                    Detection_Type += "Region_Exiting_Start/";
                    message = "VCA Region_Exiting_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-17</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                if ((AlarmN >> 18 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 7);
                    Detection_Type += "Line_Crossing2_Start/";
                    message = "VCA Line_Crossing2_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-18</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                if ((AlarmN >> 19 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 8);
                    Detection_Type += "Line_Crossing3_Start/";               
                    message = "VCA Line_Crossing3_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-19</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                if ((AlarmN >> 20 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 9);
                    Detection_Type += "Line_Crossing4_Start/";
                    message = "VCA Line_Crossing4_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-20</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                if ((AlarmN >> 21 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 10);
                    Detection_Type += "Human_Detection_Start/";
                    message = "VCA Human_Detection_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-21</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                if ((AlarmN >> 22 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 11);
                    Detection_Type += "People_Counting_Start/";
                    message = "VCA People_Counting_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-22</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                // Status bit 25 maps to flag bit 14, i.e. 2^14 = 16384, keeping the same offset of
                // 11.
                if ((AlarmN >> 25 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 14);
                    Detection_Type += "Object_Left_Start/";
                    message = "VCA Object_Left_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-25</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                if ((AlarmN >> 26 & 1) == 1)
                {
                    VCA_Flag += (long)Math.Pow(2, 15);
                    Detection_Type += "Object_Removed_Start/";
                    message = "VCA Object_Removed_Start";
                    SourceItem = VCA_Plugin;
                    customTag = "<My><MiniXml>With no data-26</MiniXml></My>";
                    VCASendMessage(message, SourceItem, customTag, CameraFQID);
                }
                // GetItem is looked up again for the log line. The message lists the started alarm
                // types, each separated by "/".
                EnvironmentManager.Instance.Log(false, "FentaVex background thread", "VCA Name = " + Configuration.Instance.GetItem(new FQID(CameraFQID)).Name +" Start Types : " + Detection_Type, null);
            }
            return VCA_Flag;
        }
        private void VCAStop(long AlarmN, Item VCA_Plugin, string CameraFQID, long VCA_Flag)
        {
            string Detection_Type = "";
            string message = "";
            Item SourceItem = new Item();
            string customTag = "";
            // A stop is sent only when the status bit is now clear and the same bit was set in the
            // flag from VCAStart. An alarm that stays set across both polls therefore produces a
            // start on every pass but no stop until it clears.
            if ((AlarmN >> 11 & 1) == 0 && (VCA_Flag & 1) == 1)
            {
                Detection_Type += "Intrusion_Enter_Stop/";
                message = "VCA Region_Entrance_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-11.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 13 & 1) == 0 && (VCA_Flag >> 2 & 1) == 1)
            {
                Detection_Type += "Loitering_Stop/";
                message = "VCA Loitering_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-13.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 14 & 1) == 0 && (VCA_Flag >> 3 & 1) == 1)
            {
                Detection_Type += "Advanced_Motion_Detection_Stop/";
                message = "VCA Advanced_Motion_Detection_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-14.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 15 & 1) == 0 && (VCA_Flag >> 4 & 1) == 1)
            {
                Detection_Type += "Line_Crossing1_Stop/";
                message = "VCA Line_Crossing1_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-15.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 16 & 1) == 0 && (VCA_Flag >> 5 & 1) == 1)
            {
                Detection_Type += "Tamper_Detection_Stop/";
                message = "VCA Tamper_Detection_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-16.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 17 & 1) == 0 && (VCA_Flag >> 6 & 1) == 1)
            {
                Detection_Type += "Region_Exiting_Stop/";
                message = "VCA Region_Exiting_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-17.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 18 & 1) == 0 && (VCA_Flag >> 7 & 1) == 1)
            {
                Detection_Type += "Line_Crossing2_Stop/";
                message = "VCA Line_Crossing2_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-18.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 19 & 1) == 0 && (VCA_Flag >> 8 & 1) == 1)
            {
                Detection_Type += "Line_Crossing3_Stop/";
                message = "VCA Line_Crossing3_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-19.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 20 & 1) == 0 && (VCA_Flag >> 9 & 1) == 1)
            {
                Detection_Type += "Line_Crossing4_Stop/";
                message = "VCA Line_Crossing4_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-20.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 21 & 1) == 0 && (VCA_Flag >> 10 & 1) == 1)
            {
                Detection_Type += "Human_Detection_Stop/";
                message = "VCA Human_Detection_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-21.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 22 & 1) == 0 && (VCA_Flag >> 11 & 1) == 1)
            {
                Detection_Type += "People_Counting_Stop/";
                message = "VCA People_Counting_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-22.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 25 & 1) == 0 && (VCA_Flag >> 14 & 1) == 1)
            {
                Detection_Type += "Object_Left_Stop/";
                message = "VCA Object_Left_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-25.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            if ((AlarmN >> 26 & 1) == 0 && (VCA_Flag >> 15 & 1) == 1)
            {
                Detection_Type += "Object_Removed_Stop/";
                message = "VCA Object_Removed_Stop";
                SourceItem = VCA_Plugin;
                customTag = "<My><MiniXml>With no data-26.1</MiniXml></My>";
                VCASendMessage(message, SourceItem, customTag, CameraFQID);
            }
            // A log line is written only when at least one stop event was sent.
            if(Detection_Type != "")
                EnvironmentManager.Instance.Log(false, "FentaVex background thread", "VCA Name = " + Configuration.Instance.GetItem(new FQID(CameraFQID)).Name + " Stop Types : " + Detection_Type, null);
        }
        /// <summary>
        /// This collects the FQID XML of every camera directly under each recording server at the
        /// master site. It does not descend any deeper than that.
        /// </summary>
        private List<string> AllCameraFQID()
        {
            List<string> cameraFQIDs = new List<string>();
            // server.GetChildren()으로 server를 찾고(recording server) 해당하는 server에 cameraitem을 넣는다.
            foreach (Item server in Configuration.Instance.GetItem(EnvironmentManager.Instance.MasterSite).GetChildren())
            {
                if (server.FQID.Kind == Kind.Server)
                {
                    foreach (Item camera in server.GetChildren())
                    {
                        if (camera.FQID.Kind == Kind.Camera)
                            cameraFQIDs.Add(camera.FQID.ToXmlNode().OuterXml);
                    }
                }
            }
            return cameraFQIDs;
        }
    }
}
