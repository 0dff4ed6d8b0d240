using System;
using System.Collections.Generic;
using FentaVex.Admin;
using VideoOS.Platform;
using VideoOS.Platform.Background;

namespace FentaVex
{
    /// <summary>
    /// The plug-in definition: the class the VMS creates. It hands out the item node that keeps
    /// the configuration item and the background plug-in that polls the cameras.
    /// </summary>
    public class FentaVexDefinition : PluginDefinition
    {
        /// <summary>
        /// Stored items and sent events carry these IDs. Changing any of them detaches the stored
        /// configuration and every rule that uses it.
        /// </summary>
        public static readonly Guid FentaVexPluginId = new Guid("6648810b-40d9-4dc9-8404-2017f2dc6fee");
        public static readonly Guid FentaVexKind = new Guid("27ad4aed-56d5-46de-9857-10a174574c38");
        public static readonly Guid FentaVexBackgroundPlugin = new Guid("53951524-f723-4a6e-8fce-f0d3fa8125ac");

        private List<ItemNode> _itemNodes = new List<ItemNode>();
        private List<BackgroundPlugin> _backgroundPlugins = new List<BackgroundPlugin>();

        public override Guid Id
        {
            get { return FentaVexPluginId; }
        }

        public override string Name
        {
            get { return "FentaVex"; }
        }

        public override void Init()
        {
            _itemNodes = new List<ItemNode> { new ItemNode(FentaVexKind, "FentaVex", new FentaVexItemManager(FentaVexKind)) };
            _backgroundPlugins = new List<BackgroundPlugin> { new FentaVex.Background.FentaVexBackgroundPlugin() };
        }

        public override void Close()
        {
            _itemNodes.Clear();
            _backgroundPlugins.Clear();
        }

        public override List<ItemNode> ItemNodes
        {
            get { return _itemNodes; }
        }

        public override List<BackgroundPlugin> BackgroundPlugins
        {
            get { return _backgroundPlugins; }
        }
    }
}
