/*
 * A Windows Forms admin panel that lists the enabled cameras from the platform configuration and
 * probes each one over HTTP. Only cameras whose reply contains "=Torvonix" appear in the tree, and
 * picking one loads its address in an embedded Chromium browser in the right-hand panel.
 * FillContent drives the listing: IPCsEnable gathers the cameras, GetIpcAlarm queries each, and
 * the matching ones become tree nodes tagged with their Item. pictureBox1 acts only as a host for
 * child controls, and every path that changes its content first disposes the children already
 * there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CefSharp.WinForms;
using VideoOS.Platform;
using VideoOS.Platform.UI;
using System.IO;
using System.Net;

namespace FentaVex.Admin
{
    public class FentaVexUserControl : UserControl
    {
        private TreeView treeView1;
        private Label label1;
        private PictureBox pictureBox1;
        private TextBox textBox1;

        internal event EventHandler ConfigurationChangedByUser;

        /// <summary>
        /// When true, OnUserChange suppresses the ConfigurationChangedByUser event.
        /// </summary>
        private bool _ignoreChanges = false;

        private IContainer components = null;

        internal string DisplayName
        {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }
        internal void OnUserChange(Object sender, EventArgs e)
        {
            if (_ignoreChanges == false && ConfigurationChangedByUser != null)
                ConfigurationChangedByUser(this, new EventArgs());
        }

        public FentaVexUserControl()
        {
            InitializeComponent();
        }

        internal List<Item> FillContent(Item item)
        {
            textBox1.Text = "Camera Name";
            // Disposing a child removes it from the Controls collection, so index 0 moves on to
            // the next child and the loop ends once the panel is empty.
            while (pictureBox1.Controls.Count > 0)
                pictureBox1.Controls[0].Dispose();
            RichTextBox tip = new RichTextBox();
            tip.Font = new Font("宋体", 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            tip.Text = "Please select a camera from Camera List to do configuration.";
            pictureBox1.Controls.Add(tip);
            tip.Dock = DockStyle.Fill;
            treeView1.Nodes.Clear();
            treeView1.ImageList = Util.ImageList;
            // Each camera is probed in turn with a blocking HTTP call, so filling the tree takes
            // longer as the camera count grows.
            List<Item> allCameras = IPCsEnable();
            List<Item> torvonixCameras = new List<Item>();
            List<String> ips = new List<string>();
            foreach (Item camera in allCameras)
            {
                String text = GetIpcAlarm(camera.Properties["Address"], camera.Properties["UserName"], camera.Properties["Password"]);
                // ips records every address seen, match or not. Example: if two cameras share one
                // address and the first reply lacks the marker, the second is still queried but
                // never added.
                if (!ips.Contains(camera.Properties["Address"]) &&  text.Contains("=Torvonix"))
                {
                    TreeNode treeNode = new TreeNode(camera.Name);
                    treeNode.ImageIndex = treeNode.SelectedImageIndex = Util.BuiltInItemToImageIndex(camera);
                    treeNode.Tag = camera;
                    // The "..." child only gives the node an expand marker; its untagged node is
                    // ignored on selection.
                    if (camera.HasChildren != VideoOS.Platform.HasChildren.Yes)
                    {
                        treeNode.Nodes.Add("...");
                    }
                    //add camera
                    treeView1.Nodes.Add(treeNode);
                    torvonixCameras.Add(camera);
                }
                ips.Add(camera.Properties["Address"]);
            }
            // The tree is filled either way; a null item only changes the return value to null.
            if (item == null)
                return null;
            return torvonixCameras;
        }

        internal List<Item> UpdateItem(Item item)
        {
            return FillContent(item);
        }

        internal void ClearContent()
        {
            ResetUserControl();
        }

        internal void ResetUserControl()
        {
            textBox1.Text = "";
            while (pictureBox1.Controls.Count > 0)
                pictureBox1.Controls[0].Dispose();
        }
        internal void Close()
        {
            textBox1.Text = "";
            while (pictureBox1.Controls.Count > 0)
                pictureBox1.Controls[0].Dispose();
        }

        private void treeView1_AfterSelect_1(object sender, TreeViewEventArgs e)
        {
            // Untagged nodes, such as the "..." placeholders, fail this cast and are ignored.
            Item currentItem = e.Node.Tag as Item;
            if (currentItem == null)
                return;
            textBox1.Text = currentItem.Name;
            IPCWeb(currentItem.Properties["Address"]);
        }
        internal List<Item> IPCsEnable()
        {
            List<Item> list = new List<Item>();
            // Only direct children of the master site with Kind.Camera are walked, and only their
            // own children with Enabled equal to "Yes" are collected; deeper levels are not
            // reached.
            Item site = VideoOS.Platform.Configuration.Instance.GetItem(EnvironmentManager.Instance.MasterSite);
            foreach (Item folder in site.GetChildren())
            {
                if (folder.FQID.Kind == Kind.Camera)
                {
                    foreach (Item camera in folder.GetChildren())
                    {
                        if (camera.Properties.ContainsKey("Enabled") && camera.Properties["Enabled"] == "Yes")
                        {
                            list.Add(camera);
                        }
                    }
                }
            }
            return list;
        }
        private void IPCWeb(String IP)
        {
            // Disposing the previous page keeps a single browser in the panel at a time.
            while (pictureBox1.Controls.Count > 0)
                pictureBox1.Controls[0].Dispose();
            // The camera's Address property is used unchanged as the URL.
            ChromiumWebBrowser webBrowser = new ChromiumWebBrowser(IP);
            pictureBox1.Controls.Add(webBrowser);
            webBrowser.Dock = DockStyle.Fill;
        }
        internal String GetIpcAlarm(String address, String userName, String password)
        {
            try
            {
                // An empty address returns an empty string, which can never contain the marker.
                if (address == "")
                    return "";
                HttpWebRequest httpWebRequest = WebRequest.Create(address + "vb.htm?paratest=company") as HttpWebRequest;
                httpWebRequest.Credentials = new NetworkCredential(userName, password);
                using (HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    StreamReader streamReader = new StreamReader(response.GetResponseStream());
                    return streamReader.ReadToEnd();
                }
            }
            catch
            {
                // Any failure, such as a network or authentication error, yields "F", which lacks
                // the marker, so that camera is left out.
                return "F";
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // Only the components container is released here; the child controls are disposed by
            // the base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Tree on the left, read-only name box above the browser host on the right; the host's
        /// anchors let it grow with the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeView1 = new TreeView();
            this.label1 = new Label();
            this.pictureBox1 = new PictureBox();
            this.textBox1 = new TextBox();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.treeView1.Location = new Point(15, 43);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new Size(264, 435);
            this.treeView1.TabIndex = 2;
            this.treeView1.AfterSelect += new TreeViewEventHandler(this.treeView1_AfterSelect_1);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("宋体", 10.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new Point(92, 18);
            this.label1.Name = "label1";
            this.label1.Size = new Size(91, 14);
            this.label1.TabIndex = 17;
            this.label1.Text = "Cameras List";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox1.Location = new Point(285, 43);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(530, 435);
            this.pictureBox1.TabIndex = 18;
            this.pictureBox1.TabStop = false;
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.textBox1.BorderStyle = BorderStyle.None;
            this.textBox1.Font = new Font("宋体", 10.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.textBox1.Location = new Point(285, 16);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(530, 16);
            this.textBox1.TabIndex = 19;
            this.textBox1.Text = "Camera Name";
            this.textBox1.TextAlign = HorizontalAlignment.Center;
            // 
            // FentaVexUserControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.WhiteSmoke;
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.treeView1);
            this.Name = "FentaVexUserControl";
            this.Size = new Size(831, 493);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
