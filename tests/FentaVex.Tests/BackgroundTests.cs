/*
 * Runs the plug-in's background part as the event server would and checks the events it sends for
 * the cameras' alarm bits. Each test first stores the camera list by opening the detail page, then
 * sets alarm status on the test cameras. Run collects every NewEventCommand message until a given
 * count arrives, closes the plug-in, then sets bits to show that nothing more is sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using CameraStub;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using Xunit;

namespace FentaVex.Tests
{
    public class BackgroundTests
    {
        [Fact]
        public void Alarm_bits_send_one_start_event_while_set_and_a_stop_event_when_they_clear()
        {
            using (TestSite site = new TestSite())
            {
                string address;
                Camera camera = site.StartCamera("Torvonix", "admin", out address);
                site.AddToSite("Entrance", address);
                FentaVexDefinition definition = TestSite.Load(EnvironmentType.Administration);
                ItemManager manager = definition.ItemNodes[0].ItemManager;
                TestSite.OpenDetailPage(manager);
                // Two bits are set at once, and the test expects a start event for each, in the
                // order listed below.
                camera.AlarmStatus = (1L << 11) | (1L << 25);

                // The bits stay set for some passes after the first event, then clear.
                List<Message> messages = Run(definition, 4, () => ThreadPool.QueueUserWorkItem(s =>
                {
                    // The delay lets some polling passes see the unchanged bits, and those passes
                    // must not repeat the start events.
                    Thread.Sleep(2500);
                    camera.AlarmStatus = 0;
                }), () => camera.AlarmStatus = 1L << 11);

                // Four events in all: two starts while the bits were set, then two stops once they
                // cleared. That is why Run waits for 4.
                Assert.Equal(new[] { "VCA Region_Entrance_Start", "VCA Object_Left_Start", "VCA Region_Entrance_Stop", "VCA Object_Left_Stop" },
                    messages.Select(m => ((AnalyticsEvent)m.Data).EventHeader.Message));
                List<string> known = manager.GetKnownEventTypes(CultureInfo.InvariantCulture).Select(t => t.Message).ToList();
                string cameraFQID = TestSite.SiteCamera("Entrance").FQID.ToXmlNode().OuterXml;
                // Every event is a NewEventCommand of a known type. Each comes from the plug-in's
                // item and both names and relates to the camera whose bits raised it.
                Assert.All(messages, m =>
                {
                    AnalyticsEvent analyticsEvent = Assert.IsType<AnalyticsEvent>(m.Data);
                    Assert.Equal(MessageId.Server.NewEventCommand, m.MessageId);
                    Assert.Contains(analyticsEvent.EventHeader.Message, known);
                    Assert.Equal(manager.CurrentItem.FQID.ObjectId, analyticsEvent.EventHeader.Source.FQID.ObjectId);
                    Assert.Equal("Entrance", analyticsEvent.Description);
                    Assert.Equal(cameraFQID, m.RelatedFQID.ToXmlNode().OuterXml);
                });
            }
        }

        [Fact]
        public void Cameras_that_do_not_answer_report_no_status_or_are_not_on_the_site_send_nothing_and_Close_stops_the_events()
        {
            using (TestSite site = new TestSite())
            {
                // Blank answers with an empty alarm status. Silent is stopped after the list is
                // stored. Gone is removed from the site after that, though it still runs and has a
                // bit set.
                string blank, answering, silent, gone;
                site.StartBlankCamera(out blank);
                Camera answeringCamera = site.StartCamera("Torvonix", "admin", out answering);
                Camera silentCamera = site.StartCamera("Torvonix", "admin", out silent);
                Camera goneCamera = site.StartCamera("Torvonix", "admin", out gone);
                site.AddToSite("Blank", blank);
                site.AddToSite("Answering", answering);
                site.AddToSite("Silent", silent);
                site.AddToSite("Gone", gone);
                TestSite.OpenDetailPage(TestSite.Load(EnvironmentType.Administration).ItemNodes[0].ItemManager);
                silentCamera.Stop();
                // Read before the removal, since SiteCamera no longer finds Gone afterwards.
                string goneFQID = TestSite.SiteCamera("Gone").FQID.ToXmlNode().OuterXml;
                site.RemoveFromSite("Gone");
                answeringCamera.AlarmStatus = goneCamera.AlarmStatus = 1L << 14;

                // Unlike the first test, this runs the definition loaded in the Service
                // environment and waits for a single event.
                List<Message> messages = Run(TestSite.Load(EnvironmentType.Service), 1, () => { }, () => answeringCamera.AlarmStatus = 1L << 13);

                Assert.All(messages, m => Assert.Equal("Answering", ((AnalyticsEvent)m.Data).Description));
                // Gone is still in the stored list, yet no event may refer to it.
                Assert.DoesNotContain(messages, m => m.RelatedFQID.ToXmlNode().OuterXml == goneFQID);
            }
        }

        /// <summary>
        /// Runs the definition's background plug-in, as the event server does, until it has sent
        /// that many events, calling onFirst on the first. After Close, onClosed sets alarm bits, and
        /// no more events may come.
        /// </summary>
        private static List<Message> Run(FentaVexDefinition definition, int events, Action onFirst, Action onClosed)
        {
            // Filled on the receiver's callback while the loop below polls its count.
            List<Message> messages = new List<Message>();
            object receiver = EnvironmentManager.Instance.RegisterReceiver(m =>
            {
                lock (messages)
                {
                    messages.Add(m);
                }
                // onFirst runs on the first message only.
                if (messages.Count == 1)
                {
                    onFirst();
                }
            }, MessageId.Server.NewEventCommand);
            BackgroundPlugin plugin = definition.BackgroundPlugins[0];
            plugin.Init();
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 50 ms and gives up after 20 s; a shortfall is caught by the assertion
            // after Close.
            while (messages.Count < events && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(50);
            }
            plugin.Close();
            Thread.Sleep(1500); // the pass under way ends
            // Counted once the last pass has ended, so any later message would have been sent
            // after Close.
            int afterClose = messages.Count;
            onClosed();
            Thread.Sleep(1500);
            EnvironmentManager.Instance.UnRegisterReceiver(receiver);
            Assert.True(afterClose >= events, "events sent: " + afterClose);
            // onClosed set bits after Close and 1.5 s passed, so an unchanged count shows that no
            // pass ran after Close.
            Assert.Equal(afterClose, messages.Count);
            return messages;
        }
    }
}
