/*
 * Tests the plug-in's item manager as the management client uses it. Each test starts test
 * cameras, writes them onto the site, loads the plug-in in the Administration environment and
 * opens the item's detail page. Opening the page queries the cameras and stores the list. The
 * checks then read the page's controls and the one stored item. A failing call is shown, by hiding
 * the site file, to leave the stored list as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CameraStub;
using CefSharp.WinForms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using Xunit;

namespace FentaVex.Tests
{
    public class AdminTests
    {
        /// <summary>
        /// Of the seven site cameras only First and Second may be listed: the others differ in
        /// brand, are disabled, reject the site's password, have no address or repeat First's
        /// address.
        /// </summary>
        [Fact]
        public void FillUserControl_lists_enabled_Torvonix_cameras_that_answer_once_per_address()
        {
            using (TestSite site = new TestSite())
            {
                string first, second, otherBrand, disabled, refusing;
                Camera firstCamera = site.StartCamera("Torvonix", "admin", out first);
                Camera secondCamera = site.StartCamera("Torvonix", "admin", out second);
                site.StartCamera("Acme", "admin", out otherBrand);
                site.StartCamera("Torvonix", "admin", out disabled);
                // Its password is "secret", but the site gives every camera "admin", so it refuses
                // the query.
                site.StartCamera("Torvonix", "secret", out refusing);
                site.AddToSite("First", first);
                site.AddToSite("Other brand", otherBrand);
                site.AddToSite("Disabled", disabled, "No");
                site.AddToSite("Second", second);
                site.AddToSite("Refusing", refusing);
                site.AddToSite("No address", "");
                // Shares First's address, so it must not add a second entry for it.
                site.AddToSite("Same address", first);

                ItemManager manager = TestSite.Load(EnvironmentType.Administration).ItemNodes[0].ItemManager;
                UserControl page = TestSite.OpenDetailPage(manager);

                TreeView tree = Find<TreeView>(page);
                // Site order is kept, and the rejected cameras between First and Second leave no
                // gap.
                Assert.Equal(new[] { "First", "Second" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                AssertStored(manager, "First", "Second");
                AssertUnreadableSiteKeepsStored(() => manager.FillUserControl(manager.CurrentItem), manager, "First", "Second");

                // With both cameras stopped, a refill queries again instead of reusing the stored
                // list. The same tree empties, and the stored item keeps only IPCNum "0".
                firstCamera.Stop();
                secondCamera.Stop();
                manager.FillUserControl(manager.CurrentItem);
                Assert.Empty(tree.Nodes);
                AssertStored(manager);
            }
        }

        /// <summary>
        /// Saving queries the cameras afresh: Second answered when the page opened but is stopped
        /// before the save, so it drops out while the save still reports success.
        /// </summary>
        [Fact]
        public void ValidateAndSaveUserControl_stores_a_fresh_query()
        {
            using (TestSite site = new TestSite())
            {
                string first, second;
                site.StartCamera("Torvonix", "admin", out first);
                Camera secondCamera = site.StartCamera("Torvonix", "admin", out second);
                site.AddToSite("First", first);
                site.AddToSite("Second", second);
                ItemManager manager = TestSite.Load(EnvironmentType.Administration).ItemNodes[0].ItemManager;
                TestSite.OpenDetailPage(manager);
                AssertStored(manager, "First", "Second");

                secondCamera.Stop();
                Assert.True(manager.ValidateAndSaveUserControl());
                AssertStored(manager, "First");
                AssertUnreadableSiteKeepsStored(() => manager.ValidateAndSaveUserControl(), manager, "First");
            }
        }

        [Fact]
        public void Selecting_a_camera_shows_its_name_and_its_web_page_in_place_of_the_last()
        {
            using (TestSite site = new TestSite())
            {
                string first, second;
                site.StartCamera("Torvonix", "admin", out first);
                site.StartCamera("Torvonix", "admin", out second);
                site.AddToSite("First", first);
                site.AddToSite("Second", second);
                ItemManager manager = TestSite.Load(EnvironmentType.Administration).ItemNodes[0].ItemManager;
                UserControl page = TestSite.OpenDetailPage(manager);

                TreeView tree = Find<TreeView>(page);
                // Creates the page's handles before the selection is set, as on a page that is
                // shown.
                page.CreateControl();
                tree.SelectedNode = tree.Nodes[0];
                // The browser shown for First, kept to check that choosing Second disposes it.
                Control firstPage = Find<PictureBox>(page).Controls[0];
                tree.SelectedNode = tree.Nodes[1];

                Assert.Equal("Second", Find<TextBox>(page).Text);
                // After the switch the picture box holds exactly one control, a browser opened at
                // Second's address.
                ChromiumWebBrowser browser = Assert.IsType<ChromiumWebBrowser>(Assert.Single(Find<PictureBox>(page).Controls.Cast<Control>()));
                Assert.Equal(second, browser.Address);
                Assert.True(firstPage.IsDisposed);
            }
        }

        /// <summary>
        /// The stored item holds the count, then address, user name, password and FQID XML of each
        /// named site camera, in order.
        /// </summary>
        private static void AssertStored(ItemManager manager, params string[] cameras)
        {
            Dictionary<string, string> stored = Assert.Single(manager.GetItems()).Properties;
            // For "First" and "Second", the expected keys are IPCNum "2" and IPCAddress_0 through
            // IPCFQID_1. User name and password are "admin" because AddToSite writes them so.
            Dictionary<string, string> expected = new Dictionary<string, string> { { "IPCNum", cameras.Length.ToString() } };
            for (int i = 0; i < cameras.Length; i++)
            {
                Item camera = TestSite.SiteCamera(cameras[i]);
                expected.Add("IPCAddress_" + i, camera.Properties["Address"]);
                expected.Add("IPCUserName_" + i, "admin");
                expected.Add("IPCPassword_" + i, "admin");
                expected.Add("IPCFQID_" + i, camera.FQID.ToXmlNode().OuterXml);
            }
            // Both sides are sorted by key, so the order in which properties were added doesn't
            // matter, but any extra or missing key fails.
            Assert.Equal(expected.OrderBy(p => p.Key), stored.OrderBy(p => p.Key));
        }

        /// <summary>
        /// While the site can't be read, as when the VMS's configuration is out of reach, the call
        /// fails and the stored list stays as it was.
        /// </summary>
        private static void AssertUnreadableSiteKeepsStored(Action call, ItemManager manager, params string[] cameras)
        {
            string site = Configuration.Instance.SiteFile;
            // The rename makes the site file unreadable during the call, and the rename back
            // restores it before the check.
            File.Move(site, site + ".away");
            Assert.ThrowsAny<Exception>(call);
            File.Move(site + ".away", site);
            AssertStored(manager, cameras);
        }

        /// <summary>
        /// The one control of that type on the detail page.
        /// </summary>
        private static T Find<T>(UserControl page) where T : Control
        {
            // Single fails the test if the page has none or more than one control of that type.
            return page.Controls.OfType<T>().Single();
        }
    }
}
