/*
 * Builds a docking-layout XML document as one string, made of a fixed grid of tool windows plus
 * sections that depend on how many displays are requested. CreateDynamicLayout first creates one
 * new Guid per display index in a dictionary. It then splices the output of AddUIElements,
 * AddRaftingHosts and AddToolWindows into fixed verbatim XML at three points. Because the same
 * dictionary instance goes to all three helpers, the Guid for a given index is the same wherever
 * each helper uses it within one layout string.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import
{
    internal partial class LayoutHelper
    {
        /// <summary>
        /// Returns the complete DockSiteLayout string and writes nothing else. The fixed part is a
        /// Content split container holding five rows of six tool-window containers, so 30
        /// containers in all, and a ToolWindows list with 30 matching entries. Only the three
        /// helper calls vary with displayCount. A displayCount of zero or less skips the loop, so
        /// each helper receives an empty dictionary and only the fixed 30-window layout remains
        /// around whatever they return for it. Each call produces new Guids, so two calls with the
        /// same count differ only in the helper-generated parts.
        /// </summary>
        private string CreateDynamicLayout(int displayCount)
        {
            // Maps each display index, 0 up to displayCount - 1, to its own Guid. Keys come from a
            // plain counter, so Add never meets a duplicate key and never throws for that reason.
            // For example, displayCount 3 gives keys 0, 1 and 2, each with a freshly generated
            // Guid. The whole dictionary, not a copy of its values, is passed to each helper
            // below, which is why they all see the same index-to-Guid pairs.
            Dictionary<int, Guid> sliderGroupGuid = new Dictionary<int, Guid>();

            // Runs once per display and adds one entry each time, so the dictionary's Count equals
            // displayCount when displayCount is positive. Guid.NewGuid is called per iteration, so
            // each index gets a distinct value within this call and across calls.
            for (int i = 0; i < displayCount; i++)
            {
                //add the slider group guid to the dict
                sliderGroupGuid.Add(i, Guid.NewGuid());
            }

            // In the fixed XML, the outer container stacks five rows that each span width 1650,
            // with row heights of 177, 154, 150, 145 and 163. Each row sets six containers side by
            // side, for example 265, 264, 265, 264, 302 and 265 wide in the first row. Each
            // container's SelectedWindowUniqueId equals the UniqueId of its ToolWindowRef and of
            // one ToolWindow entry further down, so an id edited in one place must change in all
            // three. AddUIElements output goes after the fifth row, still inside Content, and
            // AddRaftingHosts output goes between Content and ToolWindows. AddToolWindows output
            // follows the 30 fixed ToolWindow entries. Those entries are listed column by column,
            // and each one's width matches the container that references it. Entries in the first
            // column also repeat their row's height, while every other entry gives height 200. All
            // 30 carry the literal SerializationId '[DisplaySerializationIdPlaceHolder]', which
            // this method returns unreplaced.
            return @"<DockSiteLayout xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" SerializationFormat=""All"" Version='2'>
	    <AutoHideHost />
	    <Content xsi:type='SplitContainer' AutoHideSize=""1650,810"" DockedSize=""1650,810"" DocumentSize=""1650,810"" FloatingSize=""1650,810"" Size=""1650,810"" Orientation=""Vertical"">
        <UIElement xsi:type=""SplitContainer"" AutoHideSize=""1650,177"" DockedSize=""1650,177"" DocumentSize=""1650,177"" FloatingSize=""1650,177"" Size=""1650,177"" Orientation=""Horizontal"">
            <UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,177"" DockedSize=""265,177"" DocumentSize=""265,177"" FloatingSize=""265,177"" Size=""265,177"" SelectedWindowUniqueId=""91301457-fda4-44a6-92a0-9c4faf97f810"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""91301457-fda4-44a6-92a0-9c4faf97f810"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""264,177"" DockedSize=""264,177"" DocumentSize=""264,177"" FloatingSize=""264,177"" Size=""264,177"" SelectedWindowUniqueId=""1b2d1a86-3bbe-4fc6-b18b-21aec930e429"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""1b2d1a86-3bbe-4fc6-b18b-21aec930e429"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,177"" DockedSize=""265,177"" DocumentSize=""265,177"" FloatingSize=""265,177"" Size=""265,177"" SelectedWindowUniqueId=""ac36c118-8b2e-46ed-acf2-a0e18592891a"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""ac36c118-8b2e-46ed-acf2-a0e18592891a"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""264,177"" DockedSize=""264,177"" DocumentSize=""264,177"" FloatingSize=""264,177"" Size=""264,177"" SelectedWindowUniqueId=""822fbf2a-0a03-464c-976d-ebec881cb39b"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""822fbf2a-0a03-464c-976d-ebec881cb39b"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""302,177"" DockedSize=""302,177"" DocumentSize=""302,177"" FloatingSize=""302,177"" Size=""302,177"" SelectedWindowUniqueId=""43168d8e-085d-443b-8de6-d3b234e01501"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""43168d8e-085d-443b-8de6-d3b234e01501"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,177"" DockedSize=""265,177"" DocumentSize=""265,177"" FloatingSize=""265,177"" Size=""265,177"" SelectedWindowUniqueId=""0e12bc41-ff87-4a3b-91bd-91e8604df3ca"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""0e12bc41-ff87-4a3b-91bd-91e8604df3ca"" />
			</UIElement>
        </UIElement>
		<UIElement xsi:type=""SplitContainer"" AutoHideSize=""1650,154"" DockedSize=""1650,154"" DocumentSize=""1650,154"" FloatingSize=""1650,154"" Size=""1650,154"" Orientation=""Horizontal"">
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,154"" DockedSize=""265,154"" DocumentSize=""265,154"" FloatingSize=""265,154"" Size=""265,154"" SelectedWindowUniqueId=""2aea85a6-37be-4f43-b70d-7f92ba2edbf4"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""2aea85a6-37be-4f43-b70d-7f92ba2edbf4"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""253,154"" DockedSize=""253,154"" DocumentSize=""253,154"" FloatingSize=""253,154"" Size=""253,154"" SelectedWindowUniqueId=""74367a67-3ea6-4e00-a88f-0d30bf2f1390"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""74367a67-3ea6-4e00-a88f-0d30bf2f1390"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,154"" DockedSize=""265,154"" DocumentSize=""265,154"" FloatingSize=""265,154"" Size=""265,154"" SelectedWindowUniqueId=""8e2d3ab4-dab8-4116-a903-8eb7e37d1ef8"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""8e2d3ab4-dab8-4116-a903-8eb7e37d1ef8"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,154"" DockedSize=""265,154"" DocumentSize=""265,154"" FloatingSize=""265,154"" Size=""265,154"" SelectedWindowUniqueId=""12a291c4-9d94-4467-a8ae-39596360b158"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""12a291c4-9d94-4467-a8ae-39596360b158"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""312,154"" DockedSize=""312,154"" DocumentSize=""312,154"" FloatingSize=""312,154"" Size=""312,154"" SelectedWindowUniqueId=""20636551-bd2e-449d-ab3f-db7e899ba9b0"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""20636551-bd2e-449d-ab3f-db7e899ba9b0"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,154"" DockedSize=""265,154"" DocumentSize=""265,154"" FloatingSize=""265,154"" Size=""265,154"" SelectedWindowUniqueId=""f41caf6d-f48f-473d-9d92-3c75a32f0324"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""f41caf6d-f48f-473d-9d92-3c75a32f0324"" />
			</UIElement>
		</UIElement>
		<UIElement xsi:type=""SplitContainer"" AutoHideSize=""1650,150"" DockedSize=""1650,150"" DocumentSize=""1650,150"" FloatingSize=""1650,150"" Size=""1650,150"" Orientation=""Horizontal"">
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,150"" DockedSize=""265,150"" DocumentSize=""265,150"" FloatingSize=""265,150"" Size=""265,150"" SelectedWindowUniqueId=""b1270cbf-cffd-4d63-a6ad-5f06c4f353e5"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""b1270cbf-cffd-4d63-a6ad-5f06c4f353e5"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""223,150"" DockedSize=""223,150"" DocumentSize=""223,150"" FloatingSize=""223,150"" Size=""223,150"" SelectedWindowUniqueId=""be9d6b18-1dff-4ba0-8fb8-19886bf886e6"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""be9d6b18-1dff-4ba0-8fb8-19886bf886e6"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,150"" DockedSize=""265,150"" DocumentSize=""265,150"" FloatingSize=""265,150"" Size=""265,150"" SelectedWindowUniqueId=""cfcca6f5-0745-425b-bf03-f40e386a33be"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""cfcca6f5-0745-425b-bf03-f40e386a33be"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""264,150"" DockedSize=""264,150"" DocumentSize=""264,150"" FloatingSize=""264,150"" Size=""264,150"" SelectedWindowUniqueId=""2f9e484f-b07c-426b-8a9a-618726629e44"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""2f9e484f-b07c-426b-8a9a-618726629e44"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""343,150"" DockedSize=""343,150"" DocumentSize=""343,150"" FloatingSize=""343,150"" Size=""343,150"" SelectedWindowUniqueId=""90793305-9c63-4fcd-87a4-84b4463ab291"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""90793305-9c63-4fcd-87a4-84b4463ab291"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,150"" DockedSize=""265,150"" DocumentSize=""265,150"" FloatingSize=""265,150"" Size=""265,150"" SelectedWindowUniqueId=""d3d83f17-2e50-44e7-8cbf-564a1abb376e"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""d3d83f17-2e50-44e7-8cbf-564a1abb376e"" />
			</UIElement>
		</UIElement>
		<UIElement xsi:type=""SplitContainer"" AutoHideSize=""1650,145"" DockedSize=""1650,145"" DocumentSize=""1650,145"" FloatingSize=""1650,145"" Size=""1650,145"" Orientation=""Horizontal"">
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""248,145"" DockedSize=""248,145"" DocumentSize=""248,145"" FloatingSize=""248,145"" Size=""248,145"" SelectedWindowUniqueId=""c882cadc-c323-4ca7-bee3-d7c95babff10"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""c882cadc-c323-4ca7-bee3-d7c95babff10"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""211,145"" DockedSize=""211,145"" DocumentSize=""211,145"" FloatingSize=""211,145"" Size=""211,145"" SelectedWindowUniqueId=""7a783b8a-814a-457b-9250-2bb8d4c44c6d"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""7a783b8a-814a-457b-9250-2bb8d4c44c6d"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,145"" DockedSize=""265,145"" DocumentSize=""265,145"" FloatingSize=""265,145"" Size=""265,145"" SelectedWindowUniqueId=""f8e0de21-fcec-4e8e-957a-d23ff808acbe"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""f8e0de21-fcec-4e8e-957a-d23ff808acbe"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,145"" DockedSize=""265,145"" DocumentSize=""265,145"" FloatingSize=""265,145"" Size=""265,145"" SelectedWindowUniqueId=""c7a4a92a-62a3-4e0b-9714-77ff5f7ae4af"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""c7a4a92a-62a3-4e0b-9714-77ff5f7ae4af"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""371,145"" DockedSize=""371,145"" DocumentSize=""371,145"" FloatingSize=""371,145"" Size=""371,145"" SelectedWindowUniqueId=""48177e2e-20f0-4761-a021-3d11fef3ca47"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""48177e2e-20f0-4761-a021-3d11fef3ca47"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,145"" DockedSize=""265,145"" DocumentSize=""265,145"" FloatingSize=""265,145"" Size=""265,145"" SelectedWindowUniqueId=""83210c88-0f01-444d-83b5-cb67eb7c35d0"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""83210c88-0f01-444d-83b5-cb67eb7c35d0"" />
			</UIElement>
		</UIElement>
		<UIElement xsi:type=""SplitContainer"" AutoHideSize=""1650,163"" DockedSize=""1650,163"" DocumentSize=""1650,163"" FloatingSize=""1650,163"" Size=""1650,163"" Orientation=""Horizontal"">
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""231,163"" DockedSize=""231,163"" DocumentSize=""231,163"" FloatingSize=""231,163"" Size=""231,163"" SelectedWindowUniqueId=""047cb56c-26be-4193-9f5b-7926a1d67a1a"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""047cb56c-26be-4193-9f5b-7926a1d67a1a"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""203,163"" DockedSize=""203,163"" DocumentSize=""203,163"" FloatingSize=""203,163"" Size=""203,163"" SelectedWindowUniqueId=""fd6343a1-67dc-4bc6-824a-e105c0f9c670"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""fd6343a1-67dc-4bc6-824a-e105c0f9c670"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,163"" DockedSize=""265,163"" DocumentSize=""265,163"" FloatingSize=""265,163"" Size=""265,163"" SelectedWindowUniqueId=""d1e4f3cc-f450-405b-a72a-9fd24e0e5007"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""d1e4f3cc-f450-405b-a72a-9fd24e0e5007"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""265,163"" DockedSize=""265,163"" DocumentSize=""265,163"" FloatingSize=""265,163"" Size=""265,163"" SelectedWindowUniqueId=""49e36bcd-b9a0-4124-a912-4bc7b4504927"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""49e36bcd-b9a0-4124-a912-4bc7b4504927"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""394,163"" DockedSize=""394,163"" DocumentSize=""394,163"" FloatingSize=""394,163"" Size=""394,163"" SelectedWindowUniqueId=""fcdc8a10-ec8b-4146-b455-51fc8a427133"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""fcdc8a10-ec8b-4146-b455-51fc8a427133"" />
			</UIElement>
			<UIElement xsi:type=""ToolWindowContainer"" AutoHideSize=""266,163"" DockedSize=""266,163"" DocumentSize=""266,163"" FloatingSize=""266,163"" Size=""266,163"" SelectedWindowUniqueId=""59187cb3-a446-4838-9f48-ccb40d418585"">
				<UIElement xsi:type=""ToolWindowRef"" UniqueId=""59187cb3-a446-4838-9f48-ccb40d418585"" />
			</UIElement>
		</UIElement>" +
                 AddUIElements(sliderGroupGuid)
                + "</Content>" + AddRaftingHosts(sliderGroupGuid) + @"<ToolWindows>
		<ToolWindow UniqueId=""91301457-fda4-44a6-92a0-9c4faf97f810"" AutoHideSize=""265,177"" DockedSize=""265,177"" DocumentSize=""265,177"" FloatingSize=""265,177"" Size=""265,177"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""2aea85a6-37be-4f43-b70d-7f92ba2edbf4"" AutoHideSize=""265,154"" DockedSize=""265,154"" DocumentSize=""265,154"" FloatingSize=""265,154"" Size=""265,154"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""b1270cbf-cffd-4d63-a6ad-5f06c4f353e5"" AutoHideSize=""265,150"" DockedSize=""265,150"" DocumentSize=""265,150"" FloatingSize=""265,150"" Size=""265,150"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""c882cadc-c323-4ca7-bee3-d7c95babff10"" AutoHideSize=""248,145"" DockedSize=""248,145"" DocumentSize=""248,145"" FloatingSize=""248,145"" Size=""248,145"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""047cb56c-26be-4193-9f5b-7926a1d67a1a"" AutoHideSize=""231,163"" DockedSize=""231,163"" DocumentSize=""231,163"" FloatingSize=""231,163"" Size=""231,163"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""1b2d1a86-3bbe-4fc6-b18b-21aec930e429"" AutoHideSize=""264,200"" DockedSize=""264,200"" DocumentSize=""264,200"" FloatingSize=""264,200"" Size=""264,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""74367a67-3ea6-4e00-a88f-0d30bf2f1390"" AutoHideSize=""253,200"" DockedSize=""253,200"" DocumentSize=""253,200"" FloatingSize=""253,200"" Size=""253,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""be9d6b18-1dff-4ba0-8fb8-19886bf886e6"" AutoHideSize=""223,200"" DockedSize=""223,200"" DocumentSize=""223,200"" FloatingSize=""223,200"" Size=""223,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""7a783b8a-814a-457b-9250-2bb8d4c44c6d"" AutoHideSize=""211,200"" DockedSize=""211,200"" DocumentSize=""211,200"" FloatingSize=""211,200"" Size=""211,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""fd6343a1-67dc-4bc6-824a-e105c0f9c670"" AutoHideSize=""203,200"" DockedSize=""203,200"" DocumentSize=""203,200"" FloatingSize=""203,200"" Size=""203,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""ac36c118-8b2e-46ed-acf2-a0e18592891a"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""8e2d3ab4-dab8-4116-a903-8eb7e37d1ef8"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""cfcca6f5-0745-425b-bf03-f40e386a33be"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""f8e0de21-fcec-4e8e-957a-d23ff808acbe"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""d1e4f3cc-f450-405b-a72a-9fd24e0e5007"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""822fbf2a-0a03-464c-976d-ebec881cb39b"" AutoHideSize=""264,200"" DockedSize=""264,200"" DocumentSize=""264,200"" FloatingSize=""264,200"" Size=""264,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""12a291c4-9d94-4467-a8ae-39596360b158"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""2f9e484f-b07c-426b-8a9a-618726629e44"" AutoHideSize=""264,200"" DockedSize=""264,200"" DocumentSize=""264,200"" FloatingSize=""264,200"" Size=""264,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""c7a4a92a-62a3-4e0b-9714-77ff5f7ae4af"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""49e36bcd-b9a0-4124-a912-4bc7b4504927"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""43168d8e-085d-443b-8de6-d3b234e01501"" AutoHideSize=""302,200"" DockedSize=""302,200"" DocumentSize=""302,200"" FloatingSize=""302,200"" Size=""302,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""20636551-bd2e-449d-ab3f-db7e899ba9b0"" AutoHideSize=""312,200"" DockedSize=""312,200"" DocumentSize=""312,200"" FloatingSize=""312,200"" Size=""312,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""90793305-9c63-4fcd-87a4-84b4463ab291"" AutoHideSize=""343,200"" DockedSize=""343,200"" DocumentSize=""343,200"" FloatingSize=""343,200"" Size=""343,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""48177e2e-20f0-4761-a021-3d11fef3ca47"" AutoHideSize=""371,200"" DockedSize=""371,200"" DocumentSize=""371,200"" FloatingSize=""371,200"" Size=""371,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""fcdc8a10-ec8b-4146-b455-51fc8a427133"" AutoHideSize=""394,200"" DockedSize=""394,200"" DocumentSize=""394,200"" FloatingSize=""394,200"" Size=""394,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""0e12bc41-ff87-4a3b-91bd-91e8604df3ca"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""f41caf6d-f48f-473d-9d92-3c75a32f0324"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""d3d83f17-2e50-44e7-8cbf-564a1abb376e"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""83210c88-0f01-444d-83b5-cb67eb7c35d0"" AutoHideSize=""265,200"" DockedSize=""265,200"" DocumentSize=""265,200"" FloatingSize=""265,200"" Size=""265,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />
		<ToolWindow UniqueId=""59187cb3-a446-4838-9f48-ccb40d418585"" AutoHideSize=""266,200"" DockedSize=""266,200"" DocumentSize=""266,200"" FloatingSize=""266,200"" Size=""266,200"" IsOpen=""true"" SerializationId='[DisplaySerializationIdPlaceHolder]' State=""Docked"" />" + AddToolWindows(sliderGroupGuid) + @"</ToolWindows>
</DockSiteLayout>";
        }
    }
}
