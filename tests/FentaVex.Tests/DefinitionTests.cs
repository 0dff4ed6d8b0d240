/*
 * Checks how the definition wires up the plug-in, what its item manager does at startup in each
 * environment, and which event types it reports. Two tests build the definition directly. The Init
 * test uses a TestSite because the item manager reads and writes the store file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FentaVex.Admin;
using FentaVex.Background;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Data;
using Xunit;

namespace FentaVex.Tests
{
    public class DefinitionTests
    {
        [Fact]
        public void Definition_hands_out_the_item_manager_and_the_service_background_plugin()
        {
            FentaVexDefinition definition = new FentaVexDefinition();
            definition.Init();

            // Exactly one item node, of the plug-in's kind, and one background plug-in that
            // targets only the Service environment.
            ItemNode node = Assert.Single(definition.ItemNodes);
            Assert.Equal(FentaVexDefinition.FentaVexKind, node.Kind);
            Assert.IsType<FentaVexItemManager>(node.ItemManager);
            FentaVexBackgroundPlugin plugin = Assert.IsType<FentaVexBackgroundPlugin>(Assert.Single(definition.BackgroundPlugins));
            Assert.Equal(FentaVexDefinition.FentaVexBackgroundPlugin, plugin.Id);
            Assert.Equal(new List<EnvironmentType> { EnvironmentType.Service }, plugin.TargetEnvironments);
        }

        [Fact]
        public void ItemManager_Init_makes_MS_VCA_stored_only_in_the_service_and_takes_a_stored_one()
        {
            using (new TestSite())
            {
                // In Administration the manager makes its current item but stores nothing.
                ItemManager admin = TestSite.Load(EnvironmentType.Administration).ItemNodes[0].ItemManager;
                Assert.Equal("MS VCA", admin.CurrentItem.Name);
                Assert.Equal(FentaVexDefinition.FentaVexKind, admin.CurrentItem.FQID.Kind);
                Assert.Empty(admin.GetItems());

                // In Service it stores one item carrying the current item's ID.
                ItemManager service = TestSite.Load(EnvironmentType.Service).ItemNodes[0].ItemManager;
                Item stored = Assert.Single(service.GetItems());
                Assert.Equal("MS VCA", stored.Name);
                Assert.Equal(service.CurrentItem.FQID.ObjectId, stored.FQID.ObjectId);

                // A second Service load takes the stored item's ID instead of storing a new one,
                // so the store still holds one item.
                ItemManager again = TestSite.Load(EnvironmentType.Service).ItemNodes[0].ItemManager;
                Assert.Equal(stored.FQID.ObjectId, again.CurrentItem.FQID.ObjectId);
                Assert.Single(again.GetItems());
            }
        }

        [Fact]
        public void Known_event_types_are_26_distinct_ones_in_the_group_tied_to_the_plugin_kind()
        {
            FentaVexDefinition definition = new FentaVexDefinition();
            definition.Init();
            ItemManager manager = definition.ItemNodes[0].ItemManager;

            EventGroup group = Assert.Single(manager.GetKnownEventGroups(CultureInfo.InvariantCulture));
            List<EventType> types = manager.GetKnownEventTypes(CultureInfo.InvariantCulture).ToList();
            // Checking the count and the distinct count together catches both missing and
            // duplicated IDs.
            Assert.Equal(26, types.Count);
            Assert.Equal(26, types.Select(t => t.ID).Distinct().Count());
            // Every type belongs to the single group and accepts only the plug-in's kind as its
            // source.
            Assert.All(types, t =>
            {
                Assert.Equal(group.ID, t.GroupID);
                Assert.Equal(FentaVexDefinition.FentaVexKind, t.DefaultSourceKind);
                Assert.Equal(new List<Guid> { FentaVexDefinition.FentaVexKind }, t.SourceKinds);
            });
        }
    }
}
