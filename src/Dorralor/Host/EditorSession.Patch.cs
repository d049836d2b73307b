/*
 * Applies one edit request to the open project. It refuses a request whose project version or
 * selections differ from the session's, then dispatches on the action to change the project or the
 * selection. After a removal it drops references to the removed items, then records a history step
 * and refreshes the preview. The page-elements script is rebuilt only when the selected scene's
 * serialized page state differs from the snapshot taken before the edit. A failing preview does
 * not undo the edit; it marks the preview not ready and appends the error to the message.
 */
using System.Text.Json;
using App.Resources;
using GarreZa.Models;
using GarreZa.Services;

namespace Dorralor.Host;

public sealed partial class EditorSession
{
    // Names with no accessor: the key "edit" carries the action, one of "patch", "selectScene",
    // "removeScene", "addHotspot", "selectHotspot", "removeHotspot", "moveHotspot", "hotspotGroup",
    // "frames", "assets", "addPage", "selectPage", "removePage", "resetPage", "centrePage",
    // "sandSpot" and "viewer"; "target" and "values" address a patch; "type", "kind", "search" and
    // "group" give a hotspot type, a page kind and the reorder filter; "projectVersion",
    // "selectedSceneId", "selectedItemId" and "selectedPageId" are compared with the state's.
    private async Task ApplyPatchAsync(JsonElement p)
    {
        await EnsureEditingAllowedAsync(0);
        // A request made against another project or selection is refused before anything changes.
        if (Str(p, "projectVersion", projectVersion) != projectVersion ||
            Str(p, "selectedSceneId", selectedSceneId ?? ResourceStrings.LoadString42()) != (selectedSceneId ?? ResourceStrings.LoadString42()) ||
            Str(p, "selectedItemId", selectedItemId ?? ResourceStrings.LoadString42()) != (selectedItemId ?? ResourceStrings.LoadString42()) ||
            Str(p, "selectedPageId", selectedPageId ?? ResourceStrings.LoadString42()) != (selectedPageId ?? ResourceStrings.LoadString42()))
            throw new InvalidOperationException("The project or selection changed; reload the state and retry.");
        // The previous edit's message is replaced before any action runs, because both the removal
        // cleanup and the preview failure handler build on this value.
        editingMessage = ResourceStrings.LoadString42();
        // Snapshot taken before the action so it can be compared with the page state afterwards;
        // it is null when no scene is selected.
        var pagesBefore = PagesState();
        var action = Str(p, "edit");
        // Read once for the hotspot and page selection actions; scene actions read their id from a
        // different key.
        var id = Str(p, ResourceStrings.LoadString102(), ResourceStrings.LoadString42());
        // Set only by the three remove actions, and it decides whether reference cleanup runs.
        var removed = false;
        if (action == "patch")
            ModelContract.Patch(PatchTarget(Str(p, "target")), p.GetProperty("values"));
        else if (action == "selectScene")
        {
            // An unknown scene id throws before any selection changes; item and page selections
            // are cleared because they belonged to the previous scene.
            selectedSceneId = project.Scenes.FirstOrDefault(scene => scene.Id == Str(p, ResourceStrings.LoadString100()))?.Id ??
                              throw new ArgumentException(ResourceStrings.LoadString43());
            selectedItemId = selectedPageId = null;
        }
        else if (action == "removeScene")
        {
            // A missing scene throws before anything is removed; the selection is then resynced
            // because the removed scene may have been the selected one.
            project.Scenes.Remove(project.Scenes.FirstOrDefault(scene => scene.Id == Str(p, ResourceStrings.LoadString100())) ??
                                  throw new ArgumentException(ResourceStrings.LoadString43()));
            SyncSelection();
            removed = true;
        }
        else if (action == "addHotspot")
        {
            // The position defaults to the scene's initial view and is clamped, so an ath of 200
            // becomes 180 and an atv of -120 becomes -90. The name's number follows the current
            // count, so it is not a unique key.
            var element = new SceneElement
            {
                Type = EnumValue(p, "type", SceneElementType.Hotspot),
                Ath = Math.Clamp(Num(p, ResourceStrings.LoadString136(), Scene.InitialView.HlookAt), -180d, 180d),
                Atv = Math.Clamp(Num(p, ResourceStrings.LoadString137(), Scene.InitialView.VlookAt), -90d, 90d),
                IconPath = FindViewerAsset(),
                Name = "Hotspot " + (Scene.Elements.Count + 1).ToString()
            };
            // The new hotspot becomes the selection and the page selection is cleared, so at most
            // one of the two is selected.
            Scene.Elements.Add(element);
            selectedItemId = element.Id;
            selectedPageId = null;
        }
        else if (action == "selectHotspot")
        {
            // An id not among the scene's hotspots throws and leaves the selection unchanged.
            selectedItemId = Scene.Elements.FirstOrDefault(element => element.Id == id)?.Id ??
                             throw new ArgumentException(ResourceStrings.LoadString44());
            selectedPageId = null;
        }
        else if (action == "removeHotspot")
        {
            // Removes the hotspot held by Item, which is the current selection, not one named in
            // the request.
            Scene.Elements.Remove(Item);
            selectedItemId = null;
            removed = true;
        }
        else if (action == "moveHotspot")
        {
            // The offset steps through the hotspots shown under the request's filter.
            var filtered = HotspotLibrary.Filter(Scene, Str(p, "search", ResourceStrings.LoadString42()),
                p.TryGetProperty("type", out _) ? EnumValue(p, "type", SceneElementType.Hotspot) : null,
                p.TryGetProperty("group", out var group) ? group.GetString() : null);
            // The offset defaults to 0. A type or group filter applies only when its key is
            // present in the request.
            HotspotLibrary.Move(Scene, Item, filtered, Int(p, ResourceStrings.LoadString84(), 0));
        }
        else if (action == "hotspotGroup")
            EditHotspotGroup(p);
        else if (action == "frames")
            EditFrames(p);
        else if (action == "assets")
            EditAssets(p);
        else if (action == "addPage")
        {
            // The page corners are placed around the requested direction, or the initial view when
            // none is given.
            var page = new PageElement
            {
                Name = "Element " + (Scene.PageElements.Count + 1).ToString(),
                Corners = DefaultCorners(Num(p, ResourceStrings.LoadString136(), Scene.InitialView.HlookAt),
                    Num(p, ResourceStrings.LoadString137(), Scene.InitialView.VlookAt))
            };
            // The kind defaults to Text. The text is assigned after the reset so that this value
            // is the one that remains.
            HotspotLibrary.ResetContent(page, EnumValue(p, "kind", PageElementKind.Text));
            page.Text = "Text";
            Scene.PageElements.Add(page);
            // The new page becomes the selection and the item selection is cleared.
            selectedPageId = page.Id;
            selectedItemId = null;
        }
        else if (action == "selectPage")
        {
            // An id not among the scene's page elements throws and leaves the selection unchanged.
            selectedPageId = Scene.PageElements.FirstOrDefault(page => page.Id == id)?.Id ??
                             throw new ArgumentException(ResourceStrings.LoadString45());
            selectedItemId = null;
        }
        else if (action == "removePage")
        {
            // Removes the selected page held by Page, whatever id the request carries.
            Scene.PageElements.Remove(Page);
            selectedPageId = null;
            removed = true;
        }
        else if (action == "resetPage")
            HotspotLibrary.ResetContent(Page, EnumValue(p, "kind", Page.Kind));
        else if (action == "centrePage")
            CentrePage(Num(p, ResourceStrings.LoadString136(), Scene.InitialView.HlookAt),
                Num(p, ResourceStrings.LoadString137(), Scene.InitialView.VlookAt));
        else if (action == "sandSpot")
            EditSandSpot(p);
        else if (action == "viewer")
            UpdatePage(p);
        else
            throw new ArgumentException("Unknown edit action: " + action);

        // A nonzero count, for example 3, becomes the message "3 references to removed items were
        // dropped.", and a preview error is later appended to it.
        if (removed)
        {
            // References to what was removed go in the same undo step as the removal.
            var count = PresentationValidation.RemoveMissingReferences(project);
            if (count > 0) editingMessage = count.ToString() + " references to removed items were dropped.";
        }
        // History is recorded before the preview runs, so a failing preview still leaves the edit
        // in history.
        RecordHistory();
        // With no scene selected there is nothing to preview and no page state to compare, so the
        // edit ends here.
        if (selectedSceneId == null) return;
        try
        {
            await PreviewAsync();
            // The string comparison of the before and after snapshots avoids rebuilding the viewer
            // script for edits that leave the pages untouched.
            if (PagesState() != pagesBefore) editingCode = PageElementsScript();
        }
        catch (Exception exception)
        {
            // The project change stays applied; only the preview is marked stale and the message
            // gains the error text.
            previewReady = false;
            editingMessage = string.Concat(editingMessage, exception.Message);
        }
    }

    /// <summary>The selected scene's page elements and page selection, to tell whether the viewer needs them again.</summary>
    private string? PagesState() =>
        selectedSceneId == null ? null : JsonSerializer.Serialize(new { Scene.Id, Scene.PageElements, selectedPageId }, RpcServer.Json);
}
