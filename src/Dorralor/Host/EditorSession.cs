/*
 * Holds one editor connection's tour project and answers its RPC calls. InvokeAsync takes a method
 * name and JSON parameters, runs every call except media cancellation under one lock, and hands
 * the work to the editing, preview, export and licensing helpers. Query methods return their
 * result directly, while editing methods fall through to the end, where the new state is built,
 * pushed as a notification and returned. Undo and redo swap whole-project snapshot strings, with
 * RecordHistory after each change and ResetHistory when a project is created or opened.
 * Initialization must come first and also starts a license refresh loop that DisposeAsync stops.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using App.Resources;
using GarreZa.Models;
using GarreZa.Services;

namespace Dorralor.Host;

/// <summary>
/// Serves the editor's RPC calls against the open tour project, its undo history, previews and exports.
/// </summary>
public sealed partial class EditorSession : IAsyncDisposable
{
    private RpcServer rpc;
    private TourProject project;
    /// <summary>
    /// Selection ids only; Scene, Item and Page look them up on every use, and SyncSelection drops
    /// them when undo or redo removes their objects.
    /// </summary>
    private string? selectedSceneId;
    private string? selectedItemId;
    private string? selectedPageId;
    /// <summary>
    /// Created during initialization; the methods that dereference it with ! are reachable only
    /// after that.
    /// </summary>
    private KrpanoPreviewService? previewService;
    private bool initialized;
    /// <summary>
    /// Cleared by project loads, undo, redo and most content changes; BuildStateAsync reports a
    /// preview path only while this is true.
    /// </summary>
    private bool previewReady;
    /// <summary>
    /// Incremented on every preview build so clients can tell a rebuilt preview from the previous
    /// one at the same path.
    /// </summary>
    private int previewVersion;
    /// <summary>
    /// Incremented by ResetHistory, RecordHistory (when the snapshot changed), undo and redo.
    /// UpdatePage ignores requests that carry a different version.
    /// </summary>
    private int editVersion;
    /// <summary>
    /// Reset to null at the start of each locked call, so a state only carries a code when the call
    /// that built it set one.
    /// </summary>
    private string? editingCode;
    /// <summary>
    /// User-facing notice: reset by ResetHistory, then replaced by missing-resource reports,
    /// scene-add warnings or recent-list write failures.
    /// </summary>
    private string editingMessage;
    /// <summary>
    /// Changes only in the constructor and ResetHistory, that is when a project is created or
    /// opened, never on ordinary edits.
    /// </summary>
    private string projectVersion;
    /// <summary>
    /// Snapshot at the last reset or save; BuildStateAsync reports the project as dirty whenever
    /// the current snapshot differs from it.
    /// </summary>
    private string projectSnapshot;
    /// <summary>
    /// A list rather than a stack so RecordHistory can drop the oldest entry. The first entry is
    /// the baseline that undo never goes past, and the last is the latest recorded state.
    /// </summary>
    private readonly List<string> undoStack = [];
    /// <summary>
    /// Filled by undo and emptied by redo, by any RecordHistory that stores a new snapshot, and by
    /// ResetHistory.
    /// </summary>
    private readonly Stack<string> redoStack = new();
    /// <summary>
    /// One permit, so project edits, the background license refresh and state building never
    /// interleave.
    /// </summary>
    private readonly SemaphoreSlim editLock = new(1, 1);
    private readonly CancellationTokenSource closed;
    /// <summary>
    /// The background license loop; DisposeAsync awaits it after cancelling closed.
    /// </summary>
    private Task? initializationTask;
    /// <summary>
    /// Set only while an ffmpeg install or video export runs, so the cancel method has something to
    /// cancel.
    /// </summary>
    private CancellationTokenSource? mediaCancellation;

    /// <summary>
    /// Before initialization the undo list is empty; ResetHistory in BeginInitializationAsync adds
    /// the baseline snapshot.
    /// </summary>
    public EditorSession(RpcServer rpc)
    {
        this.rpc = rpc;
        project = new TourProject();
        projectVersion = Guid.NewGuid().ToString(ResourceStrings.LoadString41());
        projectSnapshot = ProjectStore.Snapshot(new TourProject());
        // Linked to the RPC connection's token, so a closed connection cancels the session's work
        // and its background loop just as DisposeAsync does.
        closed = CancellationTokenSource.CreateLinkedTokenSource(rpc.ClosedToken);
        editingMessage = ResourceStrings.LoadString42();
    }

    /// <summary>
    /// Throws instead of returning null, so any edit that reaches a missing or unset scene fails
    /// the whole call with InvalidOperationException.
    /// </summary>
    private TourScene Scene => project.Scenes.FirstOrDefault(scene => scene.Id == selectedSceneId) ??
                               throw new InvalidOperationException(ResourceStrings.LoadString43());

    /// <summary>
    /// Goes through Scene first, so it fails on a missing scene before it checks the item id.
    /// </summary>
    private SceneElement Item => Scene.Elements.FirstOrDefault(element => element.Id == selectedItemId) ??
                                 throw new InvalidOperationException(ResourceStrings.LoadString44());

    private PageElement Page => Scene.PageElements.FirstOrDefault(page => page.Id == selectedPageId) ??
                                throw new InvalidOperationException(ResourceStrings.LoadString45());

    /// <summary>
    /// Dispatches on exact method-name matches. Branches that return early send no state
    /// notification. Branches that fall through to the end always publish and return the fresh
    /// state. Any other name throws MissingMethodException.
    /// </summary>
    public async Task<object?> InvokeAsync(string method, JsonElement p)
    {
        // Handled before the lock is taken, because the install or export it cancels is still
        // holding editLock.
        if (method == ResourceStrings.LoadString408())
        {
            // A concurrent call can read the source just before its owner disposes it; the
            // ObjectDisposedException from that race is ignored.
            try { mediaCancellation?.Cancel(); }
            catch (ObjectDisposedException) { }
            return new { cancelled = true };
        }

        // The wait takes no token, so calls queue for as long as a long export holds the lock.
        await editLock.WaitAsync();
        try
        {
            editingCode = null;
            if (method == ResourceStrings.LoadString409())
                return await BeginInitializationAsync(p);
            // Every method below needs the runtime configured by initialization, so they are
            // refused until it has succeeded.
            if (!initialized)
                throw new InvalidOperationException(ResourceStrings.LoadString410());

            if (method == ResourceStrings.LoadString411())
                return ModelContract.Schema();
            if (method == ResourceStrings.LoadString412())
                return await ExportAsync(p, false);
            if (method == ResourceStrings.LoadString413())
                return SubtitleParser.Parse(Str(p, ResourceStrings.LoadString433()));
            if (method == ResourceStrings.LoadString414())
            {
                // Linked to closed, so both session shutdown and the cancel method stop the
                // install; the using disposes it once the call ends.
                using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(closed.Token);
                mediaCancellation = cancellation;
                try
                {
                    return new
                    {
                        path = await FfmpegInstaller.InstallAsync(new Progress<VideoExportProgress>(progress =>
                            rpc.NotifyAsync(ResourceStrings.LoadString290(), new
                            {
                                kind = ResourceStrings.LoadString291(),
                                message = progress.Message,
                                percent = progress.Percent,
                                stage = progress.Stage
                            })), cancellation.Token)
                    };
                }
                finally
                {
                    // Cleared in finally so a later cancel call cannot reach this source after it
                    // is disposed.
                    mediaCancellation = null;
                }
            }
            if (method == ResourceStrings.LoadString415())
                return await LicenseStatusAsync(true);
            // Returns the state to the caller without the notification that editing methods send.
            if (method == ResourceStrings.LoadString277())
                return await BuildStateAsync();
            if (method == ResourceStrings.LoadString418())
                return HotspotIcons();
            if (method == ResourceStrings.LoadString416())
                return GifFrames.DurationSeconds(Str(p, ResourceStrings.LoadString362()));
            if (method == ResourceStrings.LoadString417())
                return SubtitleParser.Allocate(Str(p, ResourceStrings.LoadString433()),
                    p.GetProperty(ResourceStrings.LoadString434()).GetDouble());
            if (method == ResourceStrings.LoadString419())
                return RecentProjects();
            // Runs on the thread pool against a cloned project, with progress messages forwarded
            // as notifications.
            if (method == ResourceStrings.LoadString426())
                return new
                {
                    path = await Task.Run(() => ProjectPackage.Create(CloneProject(), Str(p, ResourceStrings.LoadString289()),
                        new Progress<string>(message => rpc.NotifyAsync(ResourceStrings.LoadString290(), new { message }))))
                };
            // With the flag set, a full export goes into a temporary folder; without it, only the
            // selected scene is previewed.
            if (method == ResourceStrings.LoadString427())
                return Flag(p, ResourceStrings.LoadString436()) ? await ExportAsync(p, true) : await PreviewAsync();
            if (method == ResourceStrings.LoadString428())
                return await ExportAsync(p, true);
            if (method == ResourceStrings.LoadString429())
            {
                // The caller may name an encoder; otherwise VideoExporter.FindEncoder picks one,
                // and readiness and durations are checked for that choice.
                var encoder = Str(p, ResourceStrings.LoadString437(), VideoExporter.FindEncoder());
                var durations = await VideoExporter.ReadDefaultDurationsAsync(project, encoder, closed.Token);
                return new
                {
                    encoder,
                    installDirectory = FfmpegInstaller.InstallDirectory,
                    ready = FfmpegInstaller.IsReady(encoder),
                    installSource = ResourceStrings.LoadString438(),
                    hasMediaDuration = durations.HasMediaDuration,
                    languages = VideoExporter.Languages(project),
                    defaultLanguage = project.DefaultLanguage,
                    warnings = durations.Warnings.Concat(VideoExporter.PresentationWarnings(project)),
                    scenes = project.Scenes.Select(scene => new
                    {
                        id = scene.Id,
                        name = scene.Name,
                        duration = durations.Durations[scene.Id],
                        elements = VideoExporter.Choices(scene)
                    })
                };
            }
            if (method == ResourceStrings.LoadString430())
                return await ExportVideoAsync(p);
            if (method == ResourceStrings.LoadString431())
            {
                // The code is saved before activation is tried, so it stays stored even when
                // activation fails.
                LicenseService.SaveCode(Str(p, ResourceStrings.LoadString439()));
                var (activated, message) = await LicenseService.ActivateEditingAsync(Str(p, ResourceStrings.LoadString439()));
                // Publishes here and returns early, so the usual fall-through notification is not
                // sent a second time.
                editingCode = await EditingStatusAsync();
                await PublishStateAsync();
                return new { ok = activated, message };
            }

            if (method == ResourceStrings.LoadString420())
            {
                project = new TourProject();
                selectedSceneId = selectedItemId = selectedPageId = null;
                // Resetting history makes the empty project the new baseline, so undo cannot bring
                // back the previous project.
                ResetHistory();
                previewReady = false;
            }
            else if (method == ResourceStrings.LoadString421())
            {
                // Validated before it replaces the current project, so a bad file throws and
                // leaves the open project and its history as they were.
                var loaded = ProjectStore.Load(Str(p, ResourceStrings.LoadString362()));
                ValidateProject(loaded);
                project = loaded;
                selectedSceneId = project.Scenes.FirstOrDefault()?.Id;
                selectedItemId = selectedPageId = null;
                ResetHistory();
                previewReady = false;
                // Set after ResetHistory, which clears the message; RememberRecent may still
                // replace it if the recent list cannot be written.
                editingMessage = FindMissingResources();
                RememberRecent(project.FilePath);
            }
            else if (method == ResourceStrings.LoadString422())
            {
                // Falls back to the project's current file path; a whitespace path still throws.
                var path = Str(p, ResourceStrings.LoadString362(), project.FilePath ?? ResourceStrings.LoadString42());
                if (string.IsNullOrWhiteSpace(path))
                    throw new InvalidOperationException(ResourceStrings.LoadString435());
                ProjectStore.Save(project, path);
                // Re-taking the snapshot after the save is what makes the next state report the
                // project as not dirty.
                projectSnapshot = ProjectStore.Snapshot(project);
                RememberRecent(path);
            }
            else if (method == ResourceStrings.LoadString423())
            {
                // Needs more than one entry because the last entry is the current state. With [A,
                // B, C] showing C, undo pushes C to redo and restores B.
                if (undoStack.Count > 1)
                {
                    // The restored project gets the current file path back, whatever path the
                    // snapshot held.
                    var path = project.FilePath;
                    redoStack.Push(undoStack[^1]);
                    undoStack.RemoveAt(undoStack.Count - 1);
                    // Restore builds a new project object, so earlier references to scenes or
                    // elements no longer point into the live project.
                    project = ProjectStore.Restore(undoStack[^1]);
                    project.FilePath = path;
                    // The restored state may lack the selected scene, item or page, so the ids are
                    // checked again against it.
                    SyncSelection();
                    editVersion++;
                    previewReady = false;
                }
            }
            else if (method == ResourceStrings.LoadString424())
            {
                // Continuing the undo example, redo pops C, restores it and adds it back, so undo
                // holds [A, B, C] again.
                if (redoStack.Count > 0)
                {
                    string path = project.FilePath;
                    string next = redoStack.Pop();
                    project = ProjectStore.Restore(next);
                    project.FilePath = path;
                    undoStack.Add(next);
                    SyncSelection();
                    editVersion++;
                    previewReady = false;
                }
            }
            else if (method == ResourceStrings.LoadString425())
                await ApplyPatchAsync(p);
            else if (method == ResourceStrings.LoadString432())
                await AddSceneAsync(p);
            else
                throw new MissingMethodException(ResourceStrings.LoadString440() + method);

            // Every editing branch ends here, so the caller receives the same state that other
            // listeners get as a notification.
            var state = await BuildStateAsync();
            await rpc.NotifyAsync(ResourceStrings.LoadString277(), state);
            return state;
        }
        finally
        {
            editLock.Release();
        }
    }

    /// <summary>
    /// May run only once per session; a second call throws even if the first one failed after
    /// setting initialized.
    /// </summary>
    private async Task<object> BeginInitializationAsync(JsonElement p)
    {
        if (initialized) throw new InvalidOperationException(ResourceStrings.LoadString402());
        // Both roots become full paths before anything is configured, so later path joins do not
        // depend on the current directory.
        var resourcesRoot = Path.GetFullPath(Str(p, ResourceStrings.LoadString403()));
        var dataRoot = Path.GetFullPath(Str(p, ResourceStrings.LoadString404()));
        var nonce = Str(p, ResourceStrings.LoadString405());
        // The nonce must match a pattern from the resources before it is handed to the platform
        // runtime, which reads it back through the last callback.
        if (!Regex.IsMatch(nonce, ResourceStrings.LoadString406())) throw new ArgumentException(ResourceStrings.LoadString407());
        PlatformRuntime.Configure(resourcesRoot, dataRoot,
            key =>
            {
                // The platform callbacks block on the RPC round trip with
                // GetAwaiter().GetResult(), because PlatformRuntime expects synchronous delegates.
                var result = rpc.PlatformAsync(ResourceStrings.LoadString292(), new { key }).GetAwaiter().GetResult();
                return result.ValueKind != JsonValueKind.Null ? result.GetString() : null;
            },
            (key, language) => rpc.PlatformAsync(ResourceStrings.LoadString293(), new { key, language }).GetAwaiter().GetResult(),
            () => nonce);
        Directory.CreateDirectory(dataRoot);
        rpc.ConfigurePayloadRoot(dataRoot);
        // Runs before initialized is set, so if it throws the session keeps refusing every method
        // except initialization.
        ReleaseIntegrity.RequireValid();
        previewService = new KrpanoPreviewService();
        initialized = true;
        ResetHistory();
        // Refreshes the license, updates editingCode and publishes state, once now and then every
        // 15 minutes, until closed is cancelled.
        initializationTask = Task.Run(async () =>
        {
            while (!closed.IsCancellationRequested)
            {
                try
                {
                    // Takes the same lock as RPC calls, so a refresh never runs in the middle of
                    // an edit; the token lets shutdown abandon the wait.
                    await editLock.WaitAsync(closed.Token);
                    try
                    {
                        await LicenseService.RefreshEditingInBackgroundAsync();
                        editingCode = await EditingStatusAsync();
                        await PublishStateAsync();
                    }
                    finally
                    {
                        editLock.Release();
                    }
                    await Task.Delay(TimeSpan.FromMinutes(15), closed.Token);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation from the lock wait or the delay ends the loop normally.
                    break;
                }
                catch (Exception exception)
                {
                    // Other failures are logged by exception type only, then the loop waits its
                    // usual interval before trying again.
                    Console.Error.WriteLine(ResourceStrings.LoadString463() + exception.GetType().Name);
                    await Task.Delay(TimeSpan.FromMinutes(15), closed.Token);
                }
            }
        });
        return await BuildStateAsync();
    }

    /// <summary>
    /// Project, version, selection, history and dirty values are copied before the license await.
    /// Preview and message fields are read after it.
    /// </summary>
    private async Task<object> BuildStateAsync()
    {
        var currentProject = project;
        var currentVersion = projectVersion;
        var sceneId = selectedSceneId;
        var itemId = selectedItemId;
        var pageId = selectedPageId;
        var projectFile = project.FilePath;
        // Dirty compares whole snapshot strings, so an edit that is later reverted by hand counts
        // as clean again.
        var dirty = ProjectStore.Snapshot(project) != projectSnapshot;
        var hasRedo = redoStack.Count > 0;
        var hasUndo = undoStack.Count > 1;
        var history = editVersion;
        var license = await LicenseStatusAsync(false);
        return new
        {
            project = currentProject,
            projectVersion = currentVersion,
            selectedSceneId = sceneId,
            selectedItemId = itemId,
            selectedPageId = pageId,
            projectFile,
            dirty,
            hasRedo,
            hasUndo,
            editVersion = history,
            license,
            preview = previewReady ? Path.Combine(previewService!.PreviewFolder, ResourceStrings.LoadString383()) : null,
            hasPreview = previewReady,
            previewVersion,
            editingCode,
            editingMessage
        };
    }

    /// <summary>
    /// If BuildStateAsync faults, ForwardStateAsync rethrows when it awaits the state, so the
    /// unwrapped task faults too.
    /// </summary>
    private Task PublishStateAsync() => BuildStateAsync().ContinueWith(ForwardStateAsync).Unwrap();

    private async Task ForwardStateAsync(Task<object> state)
    {
        await rpc.NotifyAsync(ResourceStrings.LoadString277(), await state);
    }

    /// <summary>
    /// The stored license code is included only for the license-status method; states built by
    /// BuildStateAsync never carry it.
    /// </summary>
    private async Task<object> LicenseStatusAsync(bool includeCode = false)
    {
        var (valid, message) = await LicenseService.CheckEditingAsync();
        var expiry = await LicenseService.GetEditingExpiryAsync();
        // Expiry is sent as Unix milliseconds, or null when there is none.
        long? expiresAt = expiry?.ToUnixTimeMilliseconds();
        var machineCode = await LicenseService.GetMachineCodeAsync();
        return new
        {
            valid,
            message,
            expiresAt,
            machineCode,
            version = 1,
            code = includeCode ? LicenseService.ReadCode() : null
        };
    }

    /// <summary>
    /// Wraps the expiry in Unix milliseconds between two resource strings; a missing expiry becomes
    /// 0.
    /// </summary>
    private async Task<string> EditingStatusAsync()
    {
        var expiry = await LicenseService.GetEditingExpiryAsync();
        return ResourceStrings.LoadString441() + (expiry?.ToUnixTimeMilliseconds() ?? 0L).ToString() + ResourceStrings.LoadString146();
    }

    /// <summary>
    /// Round-trips the current project through its snapshot string. Exports, previews, packaging
    /// and the resource scan take this result instead of the live project.
    /// </summary>
    private TourProject CloneProject() => ProjectStore.Restore(ProjectStore.Snapshot(project));

    /// <summary>
    /// Makes the current project the new baseline: a fresh projectVersion, a clean dirty flag and
    /// an undo list holding only this snapshot.
    /// </summary>
    private void ResetHistory()
    {
        projectVersion = Guid.NewGuid().ToString(ResourceStrings.LoadString41());
        projectSnapshot = ProjectStore.Snapshot(project);
        undoStack.Clear();
        redoStack.Clear();
        undoStack.Add(projectSnapshot);
        editingMessage = ResourceStrings.LoadString42();
        editVersion++;
    }

    /// <summary>
    /// Skips the call when nothing changed since the last entry, so repeated calls do not create
    /// empty undo steps or clear redo.
    /// </summary>
    private void RecordHistory()
    {
        var snapshot = ProjectStore.Snapshot(project);
        if (undoStack.Count != 0 && undoStack[^1] == snapshot)
            return;
        redoStack.Clear();
        undoStack.Add(snapshot);
        // Keeps at most 101 snapshots: when a 102nd is added the oldest goes, so the baseline
        // moves forward and undo reaches back 100 steps.
        if (undoStack.Count > 101) undoStack.RemoveAt(0);
        editVersion++;
    }

    /// <summary>
    /// Keeps the selected scene if it still exists, otherwise selects the first scene, or none when
    /// the project is empty. Item and page ids are kept only if that scene still has them.
    /// </summary>
    private void SyncSelection()
    {
        var scene = project.Scenes.FirstOrDefault(item => item.Id == selectedSceneId) ?? project.Scenes.FirstOrDefault();
        selectedSceneId = scene?.Id;
        if (scene is null || !scene.Elements.Any(element => element.Id == selectedItemId)) selectedItemId = null;
        if (scene is null || !scene.PageElements.Any(page => page.Id == selectedPageId)) selectedPageId = null;
    }

    /// <summary>
    /// Maps a target name to the object a change is applied to. Every target except the project
    /// goes through Scene, and item and page also need a live selection.
    /// </summary>
    private object PatchTarget(string target)
    {
        if (target == ResourceStrings.LoadString46()) return project;
        if (target == ResourceStrings.LoadString50()) return Scene;
        if (target == ResourceStrings.LoadString47()) return Item;
        if (target == ResourceStrings.LoadString53()) return Page;
        if (target == ResourceStrings.LoadString48()) return Scene.World3D;
        if (target == ResourceStrings.LoadString54()) return Scene.InitialView;
        if (target == ResourceStrings.LoadString56()) return Scene.ViewLimit;
        if (target == ResourceStrings.LoadString51()) return Scene.BackgroundMusic;
        if (target == ResourceStrings.LoadString52()) return Scene.VoiceOver;
        if (target == ResourceStrings.LoadString49()) return Scene.Effects;
        if (target == ResourceStrings.LoadString57()) return Scene.SkyMask;
        if (target == ResourceStrings.LoadString58()) return Scene.GroundMask;
        if (target == ResourceStrings.LoadString55()) return Scene.SandTable;
        throw new ArgumentException(ResourceStrings.LoadString59());
    }

    /// <summary>
    /// Assigns, removes, renames or adds the hotspot group names of the selected scene; elements
    /// refer to groups by name.
    /// </summary>
    private void EditHotspotGroup(JsonElement p)
    {
        // The action comes from the first of three keys that holds a string, and defaults to
        // adding.
        var action = Str(p, ResourceStrings.LoadString60(), Str(p, ResourceStrings.LoadString61(),
            Str(p, ResourceStrings.LoadString62(), ResourceStrings.LoadString63())));
        var name = Str(p, ResourceStrings.LoadString64(), ResourceStrings.LoadString42());
        var previous = Str(p, ResourceStrings.LoadString65(), ResourceStrings.LoadString42());
        if (action == ResourceStrings.LoadString66())
        {
            // Assigning needs an existing group name or an empty one. The element comes from the
            // id in the request or the selected item, and falls back to Item, which throws when
            // none is selected.
            if (name.Length > 0 && !Scene.HotspotGroups.Contains(name))
                throw new ArgumentException(ResourceStrings.LoadString67());
            (Scene.Elements.FirstOrDefault(element => element.Id ==
                Str(p, ResourceStrings.LoadString102(), selectedItemId ?? ResourceStrings.LoadString42())) ?? Item).Group = name;
            return;
        }
        if (action == ResourceStrings.LoadString68())
        {
            HotspotLibrary.RemoveGroup(Scene, name);
            return;
        }
        // New and renamed names must be 1 to 60 characters and must not be either of two reserved
        // names.
        if (name.Length is < 1 or > 60 || name == ResourceStrings.LoadString69() || name == ResourceStrings.LoadString70())
            throw new ArgumentException(ResourceStrings.LoadString71());
        // The duplicate check ignores case, but a rename may match the group it renames: renaming
        // Tour to tour passes because the only clash is Tour itself.
        if (Scene.HotspotGroups.Any(group => group.Equals(name, StringComparison.OrdinalIgnoreCase) &&
                                             (action != ResourceStrings.LoadString73() || group != previous)))
            throw new ArgumentException(ResourceStrings.LoadString72());
        // A rename keeps the group's position in the list and moves every element of the old group
        // to the new name.
        if (action == ResourceStrings.LoadString73())
        {
            var index = Scene.HotspotGroups.IndexOf(previous);
            if (index < 0) throw new ArgumentException(ResourceStrings.LoadString74());
            Scene.HotspotGroups[index] = name;
            foreach (var element in Scene.Elements.Where(element => element.Group == previous))
                element.Group = name;
        }
        else if (action == ResourceStrings.LoadString63())
            Scene.HotspotGroups.Add(name);
        else
            throw new ArgumentException(ResourceStrings.LoadString75());
    }

    /// <summary>
    /// Edits one ordered frame list: a page's Frames, or a scene item's asset source paths. Works
    /// on a copy and writes it back at the end.
    /// </summary>
    private void EditFrames(JsonElement p)
    {
        var onPage = Str(p, ResourceStrings.LoadString76(), ResourceStrings.LoadString47()) == ResourceStrings.LoadString53();
        var frames = onPage ? Page.Frames.ToList() : Item.Assets.Select(asset => asset.SourcePath).ToList();
        var action = Str(p, ResourceStrings.LoadString77(), Str(p, ResourceStrings.LoadString61(),
            Str(p, ResourceStrings.LoadString62(), ResourceStrings.LoadString63())));
        var index = Int(p, ResourceStrings.LoadString78(), -1);
        if (action == ResourceStrings.LoadString63())
        {
            var files = Strs(p, ResourceStrings.LoadString79());
            foreach (var file in files) MediaInput.File(file, ResourceStrings.LoadString80());
            // Each file is checked by MediaInput.File before anything is added; new files join in
            // natural order, and files already in the list are skipped.
            frames.AddRange(HotspotLibrary.NaturalOrder(files).Where(file => !frames.Contains(file)));
        }
        else if (action == ResourceStrings.LoadString81())
            frames = HotspotLibrary.NaturalOrder(frames).ToList();
        else if (action == ResourceStrings.LoadString68())
        {
            // Removing an index outside the list throws, while an out-of-range move below is
            // silently ignored.
            if (index < 0 || index >= frames.Count) throw new ArgumentException(ResourceStrings.LoadString82());
            frames.RemoveAt(index);
        }
        else if (action == ResourceStrings.LoadString83())
        {
            // Moves by swapping with the element at index plus offset: index 2 with offset -1
            // swaps positions 2 and 1.
            var target = index + Int(p, ResourceStrings.LoadString84(), 0);
            if (index < 0 || index >= frames.Count || target < 0 || target >= frames.Count) return;
            (frames[index], frames[target]) = (frames[target], frames[index]);
        }
        else
            throw new ArgumentException(ResourceStrings.LoadString85());

        if (onPage)
        {
            Page.Frames = frames;
            // Keeps FrameStart inside the new list. With 3 frames a start of 5 becomes 2; with no
            // frames Math.Max makes the range 0 to 0.
            Page.FrameStart = Math.Clamp(Page.FrameStart, 0, Math.Max(0, frames.Count - 1));
            return;
        }
        // Assets are rebuilt in frame order, reusing any asset with the same path so its caption
        // survives; only new paths get fresh assets.
        Item.Assets = frames.Select(path => Item.Assets.FirstOrDefault(asset => asset.SourcePath == path) ??
                                            new HotspotAsset { SourcePath = path }).ToList();
        Item.SourcePath = frames.FirstOrDefault() ?? ResourceStrings.LoadString42();
        Item.FrameStart = Math.Clamp(Item.FrameStart, 0, Math.Max(0, frames.Count - 1));
    }

    /// <summary>
    /// Adds assets or sets a caption on the selected item, and passes every other action to
    /// EditFrames.
    /// </summary>
    private void EditAssets(JsonElement p)
    {
        var action = Str(p, ResourceStrings.LoadString61(), ResourceStrings.LoadString63());
        var index = Int(p, ResourceStrings.LoadString78(), -1);
        if (action == ResourceStrings.LoadString63())
        {
            var files = Strs(p, ResourceStrings.LoadString79());
            foreach (var file in files) MediaInput.File(file, ResourceStrings.LoadString80());
            // Files are validated but, unlike in EditFrames, added as given, without natural
            // ordering or skipping paths already present.
            foreach (var file in files) Item.Assets.Add(new HotspotAsset { SourcePath = file });
        }
        else if (action == ResourceStrings.LoadString86())
        {
            if (index < 0 || index >= Item.Assets.Count) throw new ArgumentException(ResourceStrings.LoadString87());
            // The caption is read from the same key that named the action.
            Item.Assets[index].Caption = Str(p, ResourceStrings.LoadString86(), ResourceStrings.LoadString42());
        }
        else
        {
            EditFrames(p);
            return;
        }
        // The item's SourcePath follows the first asset, or the default string when none are left.
        Item.SourcePath = Item.Assets.FirstOrDefault()?.SourcePath ?? ResourceStrings.LoadString42();
    }

    /// <summary>
    /// Removes, adds or updates a sand-table spot in the selected scene by list index.
    /// </summary>
    private void EditSandSpot(JsonElement p)
    {
        var action = Str(p, ResourceStrings.LoadString88(), Str(p, ResourceStrings.LoadString61(),
            Str(p, ResourceStrings.LoadString62(), ResourceStrings.LoadString63())));
        var index = Int(p, ResourceStrings.LoadString78(), -1);
        if (action == ResourceStrings.LoadString68())
        {
            if (index < 0 || index >= Scene.SandTable.Spots.Count) throw new ArgumentException(ResourceStrings.LoadString89());
            Scene.SandTable.Spots.RemoveAt(index);
            return;
        }
        // Add and update need an existing target scene; its id is read as a required string.
        var targetSceneId = Str(p, ResourceStrings.LoadString90());
        if (!project.Scenes.Any(scene => scene.Id == targetSceneId)) throw new ArgumentException(ResourceStrings.LoadString91());
        // Left and top default to the centre, 0.5, and must pass ModelContract validation before
        // any spot is touched.
        var left = Num(p, ResourceStrings.LoadString92(), 0.5);
        var top = Num(p, ResourceStrings.LoadString93(), 0.5);
        ModelContract.Validate(ResourceStrings.LoadString94(), left, ResourceStrings.LoadString95());
        ModelContract.Validate(ResourceStrings.LoadString96(), top, ResourceStrings.LoadString95());
        if (action == ResourceStrings.LoadString63())
        {
            Scene.SandTable.Spots.Add(new SandTableSpot { TargetSceneId = targetSceneId, Left = left, Top = top });
            return;
        }
        // Rewrites position and target of an existing spot; an index outside the list throws.
        if (action == ResourceStrings.LoadString83())
        {
            if (index < 0 || index >= Scene.SandTable.Spots.Count) throw new ArgumentException(ResourceStrings.LoadString89());
            var spot = Scene.SandTable.Spots[index];
            spot.Left = left;
            spot.Top = top;
            spot.TargetSceneId = targetSceneId;
            return;
        }
        throw new ArgumentException(ResourceStrings.LoadString97());
    }

    /// <summary>
    /// Puts a page back to its committed placement, or to a default rectangle around the given
    /// angles, and resets its style to the values of a new PageElement.
    /// </summary>
    private void CentrePage(double ath, double atv)
    {
        PageElement defaults = new();
        // Saved originals are copied, so later corner edits cannot change them; with no complete
        // set of four, DefaultCorners is used.
        Page.Corners = Page.OriginalCorners.Count == 4 ? Clone(Page.OriginalCorners) : DefaultCorners(ath, atv);
        Page.ScreenCorners = defaults.ScreenCorners;
        Page.LockAspect = false;
        Page.FontFamily = defaults.FontFamily;
        Page.FontSize = defaults.FontSize;
        Page.TextColor = defaults.TextColor;
        Page.BackgroundColor = defaults.BackgroundColor;
        Page.BackgroundOpacity = defaults.BackgroundOpacity;
        Page.ChromaEnabled = false;
        Page.ChromaColor = defaults.ChromaColor;
        Page.ChromaTolerance = defaults.ChromaTolerance;
        Page.ChromaSoftness = defaults.ChromaSoftness;
    }

    /// <summary>
    /// Applies interactive changes from the viewer. Apart from selecting a scene, each action is
    /// ignored unless it names the selected scene and, when a version is sent, the current
    /// editVersion.
    /// </summary>
    private void UpdatePage(JsonElement p)
    {
        var action = Str(p, ResourceStrings.LoadString98());
        // Selecting a scene switches only when the id exists and clears item and page selection;
        // an unknown id leaves everything unchanged.
        if (action == ResourceStrings.LoadString99())
        {
            var sceneId = Str(p, ResourceStrings.LoadString100(), ResourceStrings.LoadString42());
            if (project.Scenes.Any(item => item.Id == sceneId))
            {
                selectedSceneId = sceneId;
                selectedItemId = selectedPageId = null;
            }
            return;
        }
        if (Str(p, ResourceStrings.LoadString100(), ResourceStrings.LoadString42()) != selectedSceneId)
            return;
        // A request built against an older edit version is dropped, so a late drag cannot
        // overwrite a newer undo or redo.
        if (p.TryGetProperty(ResourceStrings.LoadString101(), out var requested) && requested.GetInt32() != editVersion)
            return;
        var objectId = Str(p, ResourceStrings.LoadString102(), ResourceStrings.LoadString42());
        if (action == ResourceStrings.LoadString103())
        {
            // The cover is stored by SceneCover.SavePng from the required string, and the returned
            // path replaces the cover path.
            Scene.CoverImagePath = SceneCover.SavePng(Str(p, ResourceStrings.LoadString108()));
            previewReady = false;
            return;
        }
        if (action == ResourceStrings.LoadString104())
        {
            selectedItemId = selectedPageId = null;
            return;
        }
        if (action == ResourceStrings.LoadString105())
        {
            // Icon and sand-table positions are fractions clamped to 0 to 1; missing values become
            // 0, and these actions leave previewReady as it was.
            Scene.BackgroundMusic.IconLeft = Math.Clamp(Num(p, ResourceStrings.LoadString92(), 0d), 0d, 1d);
            Scene.BackgroundMusic.IconTop = Math.Clamp(Num(p, ResourceStrings.LoadString93(), 0d), 0d, 1d);
            return;
        }
        if (action == ResourceStrings.LoadString106())
        {
            Scene.SandTable.Left = Math.Clamp(Num(p, ResourceStrings.LoadString92(), 0d), 0d, 1d);
            Scene.SandTable.Top = Math.Clamp(Num(p, ResourceStrings.LoadString93(), 0d), 0d, 1d);
            // Scale defaults to 0.35 and is clamped to 0.05 to 2; any existing angle is reset to
            // 0.
            Scene.SandTable.Scale = Math.Clamp(Num(p, ResourceStrings.LoadString109(), .35), .05, 2d);
            Scene.SandTable.Angle = 0;
            return;
        }
        if (action == ResourceStrings.LoadString107())
        {
            var spotIndex = Int(p, ResourceStrings.LoadString78(), -1);
            if (spotIndex < 0 || spotIndex >= Scene.SandTable.Spots.Count) return;
            // An out-of-range spot index is ignored here rather than rejected; missing positions
            // default to 0.5.
            Scene.SandTable.Spots[spotIndex].Left = Math.Clamp(Num(p, ResourceStrings.LoadString92(), .5), 0d, 1d);
            Scene.SandTable.Spots[spotIndex].Top = Math.Clamp(Num(p, ResourceStrings.LoadString93(), .5), 0d, 1d);
            return;
        }
        if (action == ResourceStrings.LoadString110())
        {
            // Wraps the raw view JSON under the property name so ModelContract.Patch checks it
            // like any other scene edit.
            ModelContract.Patch(Scene, JsonSerializer.SerializeToElement(new { InitialView = p.GetProperty(ResourceStrings.LoadString111()) }));
            previewReady = false;
            return;
        }
        if (action == ResourceStrings.LoadString112())
        {
            // Page elements are searched before scene elements, so an id found in both would
            // resolve to the page.
            var target = (object?)Scene.PageElements.FirstOrDefault(item => item.Id == objectId) ??
                         Scene.Elements.FirstOrDefault(item => item.Id == objectId);
            if (target is not null)
                ModelContract.Patch(target, JsonSerializer.SerializeToElement(new { Presentation = p.GetProperty(ResourceStrings.LoadString113()) }));
            previewReady = false;
            return;
        }
        if (action == ResourceStrings.LoadString114())
        {
            PresentationValidation.ApplyProjectSettings(project, p.GetProperty(ResourceStrings.LoadString115()));
            previewReady = false;
            return;
        }
        if (action == ResourceStrings.LoadString116())
        {
            var target = (object?)Scene.PageElements.FirstOrDefault(item => item.Id == objectId) ??
                         Scene.Elements.FirstOrDefault(item => item.Id == objectId);
            if (target is not null)
                ModelContract.Patch(target, JsonSerializer.SerializeToElement(target is PageElement
                    ? new { Source = p.GetProperty(ResourceStrings.LoadString117()) } : (object)new { SourcePath = p.GetProperty(ResourceStrings.LoadString117()) }));
            if (target is SceneElement sceneMedia && p.TryGetProperty(ResourceStrings.LoadString118(), out var mediaPoints))
                ModelContract.Patch(sceneMedia, JsonSerializer.SerializeToElement(new { Polygon = mediaPoints }));
            previewReady = false;
            return;
        }
        if (action == ResourceStrings.LoadString119())
        {
            var target = (object?)Scene.PageElements.FirstOrDefault(item => item.Id == objectId) ??
                         Scene.Elements.FirstOrDefault(item => item.Id == objectId);
            if (target is not null)
                ModelContract.Patch(target, JsonSerializer.SerializeToElement(new { Text = p.GetProperty(ResourceStrings.LoadString120()) }));
            // Display settings and corners apply only when the target is a page element.
            if (target is PageElement displayPage && p.TryGetProperty(ResourceStrings.LoadString121(), out var display))
                PresentationValidation.ApplyDisplay(displayPage, display);
            if (target is PageElement cornersPage && p.TryGetProperty(ResourceStrings.LoadString122(), out var corners))
                ModelContract.Patch(cornersPage, JsonSerializer.SerializeToElement(new { Corners = corners }));
            previewReady = false;
            return;
        }
        if (action == ResourceStrings.LoadString123())
        {
            // The rich text is checked by PresentationValidation before use; the plain-text copy
            // joins each paragraph's run texts with a resource separator.
            var document = JsonSerializer.Deserialize<RichTextDocument>(p.GetProperty(ResourceStrings.LoadString124()).GetRawText(), RpcServer.Json)!;
            PresentationValidation.Validate(document);
            var plainText = string.Join(ResourceStrings.LoadString125(), document.Paragraphs.Select(paragraph =>
                string.Concat(paragraph.Runs.Select(run => run.Text))));
            var richPage = Scene.PageElements.FirstOrDefault(item => item.Id == objectId);
            if (richPage is not null)
            {
                richPage.RichText = document;
                // Image pages keep the plain text in ImageText and other pages in Text. Unlike
                // most content actions, this one leaves previewReady unchanged.
                if (richPage.Kind == PageElementKind.Image) richPage.ImageText = plainText; else richPage.Text = plainText;
                return;
            }
            var richElement = Scene.Elements.FirstOrDefault(item => item.Id == objectId);
            if (richElement is not null)
            {
                richElement.RichText = document;
                richElement.Text = plainText;
            }
            return;
        }
        // These four actions act only on page elements, and each of them also selects that page.
        if (action == ResourceStrings.LoadString126() || action == ResourceStrings.LoadString127() ||
            action == ResourceStrings.LoadString128() || action == ResourceStrings.LoadString129())
        {
            var overlay = Scene.PageElements.FirstOrDefault(item => item.Id == objectId);
            if (overlay is null) return;
            selectedPageId = objectId;
            selectedItemId = null;
            // Two of the actions store the corners, plus screen corners for screen-fixed pages,
            // and the aspect ratio when it is sent.
            if (action == ResourceStrings.LoadString127() || action == ResourceStrings.LoadString128())
            {
                if (p.TryGetProperty(ResourceStrings.LoadString130(), out var corners))
                    ModelContract.Patch(overlay, JsonSerializer.SerializeToElement(new { Corners = corners }));
                if (overlay.IsScreenFixed && p.TryGetProperty(ResourceStrings.LoadString131(), out var screenCorners))
                    ModelContract.Patch(overlay, JsonSerializer.SerializeToElement(new { ScreenCorners = screenCorners }));
            }
            if ((action == ResourceStrings.LoadString127() || action == ResourceStrings.LoadString128()) &&
                p.TryGetProperty(ResourceStrings.LoadString132(), out var aspectRatio))
                ModelContract.Patch(overlay, JsonSerializer.SerializeToElement(new { ScreenAspectRatio = aspectRatio }));
            if (action == ResourceStrings.LoadString128())
            {
                overlay.FitMediaOnLoad = false;
                // Committing a placement stores a copy of the corners as the originals.
                // CentrePage later restores from that copy.
                overlay.OriginalCorners = overlay.Corners.Select(corner =>
                    new PagePoint { Ath = corner.Ath, Atv = corner.Atv }).ToList();
            }
            // Turns on chroma keying with the requested colour and fixed tolerance 0.08 and
            // softness 0.03.
            if (action == ResourceStrings.LoadString129())
                ModelContract.Patch(overlay, JsonSerializer.SerializeToElement(new
                {
                    ChromaEnabled = true,
                    ChromaColor = Str(p, ResourceStrings.LoadString133()),
                    ChromaTolerance = 0.08,
                    ChromaSoftness = 0.03
                }));
            return;
        }

        // The remaining actions need a scene element, which each of them also selects; an unknown
        // id does nothing.
        var element = Scene.Elements.FirstOrDefault(item => item.Id == objectId);
        if (element is null) return;
        selectedItemId = objectId;
        selectedPageId = null;
        if (action == ResourceStrings.LoadString134())
        {
            var name = Str(p, ResourceStrings.LoadString64(), ResourceStrings.LoadString42());
            // The name changes only when the element is not locked and has at most 10000
            // characters; otherwise the request is ignored.
            if (element.Presentation?.Locked != true && name.Length <= 10000)
                element.Name = name;
        }
        else if (action == ResourceStrings.LoadString135())
        {
            // A polygon is replaced only by an array of at least three points; position is clamped
            // to -180 to 180 across and -90 to 90 up and down.
            if (p.TryGetProperty(ResourceStrings.LoadString118(), out var points) &&
                points.ValueKind == JsonValueKind.Array && points.GetArrayLength() >= 3)
                ModelContract.Patch(element, JsonSerializer.SerializeToElement(new { Polygon = points }));
            element.Ath = Math.Clamp(Num(p, ResourceStrings.LoadString136(), 0d), -180d, 180d);
            element.Atv = Math.Clamp(Num(p, ResourceStrings.LoadString137(), 0d), -90d, 90d);
        }
        else if (action == ResourceStrings.LoadString138())
        {
            // Icon size is clamped to 8 to 3840 on each side, so a missing value becomes 8.
            element.IconWidth = Math.Clamp(Num(p, ResourceStrings.LoadString139(), 0d), 8d, 3840d);
            element.IconHeight = Math.Clamp(Num(p, ResourceStrings.LoadString140(), 0d), 8d, 3840d);
        }
        else if (action == ResourceStrings.LoadString141() && p.TryGetProperty(ResourceStrings.LoadString130(), out var contentCorners))
            ModelContract.Patch(element, JsonSerializer.SerializeToElement(new { ContentCorners = contentCorners }));
        else if (action == ResourceStrings.LoadString142())
        {
            // Follows a link into another scene by selecting it, provided the scene exists.
            var targetSceneId = Str(p, ResourceStrings.LoadString90(), ResourceStrings.LoadString42());
            if (project.Scenes.Any(item => item.Id == targetSceneId))
            {
                selectedSceneId = targetSceneId;
                selectedItemId = selectedPageId = null;
            }
        }
    }

    /// <summary>
    /// One scene in total is allowed without a license: 0 scenes plus 1 added passes, 1 plus 1
    /// calls CheckEditingAsync and throws when it fails.
    /// </summary>
    private async Task EnsureEditingAllowedAsync(int addedScenes)
    {
        if (project.Scenes.Count + addedScenes <= 1) return;
        var (valid, message) = await LicenseService.CheckEditingAsync();
        if (!valid) throw new InvalidOperationException(message + ResourceStrings.LoadString442());
    }

    /// <summary>
    /// Replaces the panorama of one existing scene, or adds one scene per file, building previews
    /// and tiles as it goes and publishing state after each preview.
    /// </summary>
    private async Task AddSceneAsync(JsonElement p)
    {
        var files = Strs(p, ResourceStrings.LoadString79());
        if (files.Length == 0) throw new ArgumentException(ResourceStrings.LoadString393());
        var target = Str(p, ResourceStrings.LoadString394(), ResourceStrings.LoadString42());
        // A replace needs exactly one file and an existing target scene id.
        if (target.Length > 0 && (files.Length != 1 || !project.Scenes.Any(scene => scene.Id == target)))
            throw new ArgumentException(ResourceStrings.LoadString395());
        if (target.Length > 0)
        {
            var replaced = project.Scenes.First(scene => scene.Id == target);
            // The replacement rebuilds tiles for the scene being replaced and reports progress
            // tagged with that scene's id.
            await SceneReplacement.ReplaceAsync(replaced, files[0], (source, sceneId) =>
                PanoToolService.BuildTilesAsync(source, sceneId, new Progress<PanoProgress>(value =>
                    rpc.NotifyAsync(ResourceStrings.LoadString290(), new
                    {
                        message = value.Message,
                        percent = value.Percent,
                        elementId = sceneId
                    })), closed.Token));
            editingMessage = ResourceStrings.LoadString42();
            selectedSceneId = replaced.Id;
            selectedItemId = selectedPageId = null;
            // The replaced scene is selected and recorded as one undo step.
            RecordHistory();
            previewReady = false;
            return;
        }

        editingMessage = ResourceStrings.LoadString42();
        // Without a valid license, an empty project may still take the first file with a notice; a
        // project that already has scenes refuses all files.
        if (files.Length + project.Scenes.Count > 1)
        {
            var (valid, message) = await LicenseService.CheckEditingAsync();
            if (!valid)
            {
                if (project.Scenes.Count > 0) throw new InvalidOperationException(message + ResourceStrings.LoadString396());
                files = files.Take(1).ToArray();
                editingMessage = ResourceStrings.LoadString397();
            }
        }
        // Every file is validated before any scene is added, so one bad file leaves the project
        // unchanged.
        foreach (var path in files)
        {
            if (Scene3DAssets.IsModel(path)) Scene3DAssets.Validate(path);
            else PanoramaInput.ValidateFile(path, true);
        }
        foreach (var filePath in files)
        {
            TourScene newScene = target.Length > 0
                ? project.Scenes.First(scene => scene.Id == target)
                : new TourScene
                {
                    Name = string.IsNullOrWhiteSpace(Str(p, ResourceStrings.LoadString64(), ResourceStrings.LoadString42()))
                        ? Path.GetFileNameWithoutExtension(filePath) : Str(p, ResourceStrings.LoadString64(), ResourceStrings.LoadString42()),
                    IsStartScene = project.Scenes.Count == 0,
                    GroupId = project.Groups.FirstOrDefault()?.Id ?? ResourceStrings.LoadString42()
                };
            if (target.Length == 0)
                project.Scenes.Add(newScene);

            // The tile folder starts as the default string, so previews use the source image until
            // tiling succeeds.
            newScene.PanoramaTileFolder = ResourceStrings.LoadString42();
            selectedSceneId = newScene.Id;
            selectedItemId = selectedPageId = null;
            // 3D models skip image previews and tiling, get one undo step and a preview built from
            // a clone.
            if (Scene3DAssets.IsModel(filePath))
            {
                newScene.World3D = new Scene3DSettings { SourcePath = Path.GetFullPath(filePath) };
                newScene.PanoramaPath = ResourceStrings.LoadString42();
                RecordHistory();
                var modelProject = CloneProject();
                var modelExpiry = await LicenseService.GetEditingExpiryAsync();
                previewService!.BuildPreview(modelProject, newScene.Id, modelExpiry?.ToUnixTimeMilliseconds() ?? 0L);
                previewReady = true;
                previewVersion++;
                await PublishStateAsync();
                continue;
            }

            newScene.World3D = new Scene3DSettings();
            newScene.PanoramaPath = Path.GetFullPath(filePath);
            RecordHistory();
            // A downscaled copy of at most 1600 is made in the preview folder for this scene, and
            // only the cloned project points at it.
            var imagePreview = Path.Combine(previewService!.PreviewFolder,
                ResourceStrings.LoadString398() + newScene.Id + ResourceStrings.LoadString399());
            PlatformImages.CreatePreview(filePath, imagePreview, 1600);
            var previewProject = CloneProject();
            var currentScene = previewProject.Scenes.First(scene => scene.Id == newScene.Id);
            currentScene.PanoramaPath = imagePreview;
            currentScene.PanoramaTileFolder = ResourceStrings.LoadString42();
            var previewExpiry = await LicenseService.GetEditingExpiryAsync();
            previewService!.BuildPreview(previewProject, newScene.Id, previewExpiry?.ToUnixTimeMilliseconds() ?? 0L);
            previewReady = true;
            previewVersion++;
            await PublishStateAsync();

            // Tiling runs after the quick preview has been published, so the editor can show the
            // scene while tiles are built.
            var result = await PanoToolService.BuildTilesAsync(filePath, newScene.Id, new Progress<PanoProgress>(value =>
                rpc.NotifyAsync(ResourceStrings.LoadString290(), new
                {
                    message = value.Message,
                    percent = value.Percent,
                    elementId = newScene.Id
                })), closed.Token);
            if (result.Success)
            {
                newScene.PanoramaTileFolder = result.OutputFolder;
                // A successful tiling is a second undo step, so undo first returns the scene to
                // the untiled state.
                RecordHistory();
                var tiledProject = CloneProject();
                var tiledExpiry = await LicenseService.GetEditingExpiryAsync();
                previewService!.BuildPreview(tiledProject, newScene.Id, tiledExpiry?.ToUnixTimeMilliseconds() ?? 0L);
                previewVersion++;
            }
            else
            {
                // A failed tiling keeps the scene and appends the message and the log path, when
                // there is one, to editingMessage.
                editingMessage = string.Concat(editingMessage, ResourceStrings.LoadString400(), result.Message,
                    result.LogPath.Length > 0 ? ResourceStrings.LoadString401() + result.LogPath : ResourceStrings.LoadString42(),
                    ResourceStrings.LoadString125());
            }
        }
    }

    /// <summary>
    /// Builds a preview of the selected scene on the thread pool from a clone, then publishes
    /// state.
    /// </summary>
    private async Task<object> PreviewAsync()
    {
        // Without a selection or with a missing source file, null preview and code are returned
        // and nothing is built.
        if (selectedSceneId == null || !File.Exists(Scene.Is3D ? Scene.World3D.SourcePath : Scene.PanoramaPath))
            return new { preview = (string?)null, editingCode = (string?)null };
        var expiry = await LicenseService.GetEditingExpiryAsync();
        var expiresAt = expiry?.ToUnixTimeMilliseconds() ?? 0L;
        var preview = await Task.Run(() => previewService!.BuildPreview(CloneProject(), selectedSceneId, expiresAt));
        previewReady = true;
        previewVersion++;
        editingCode = await EditingStatusAsync();
        await PublishStateAsync();
        return new { preview, editingCode, ready = true };
    }

    private string PageElementsScript()
    {
        return ResourceStrings.LoadString143() +
               KrpanoExporter.BuildPageElementsJson(Scene, Path.Combine(previewService!.PreviewFolder, ResourceStrings.LoadString144()),
                   new WebPageAssets(Path.Combine(previewService.PreviewFolder, ResourceStrings.LoadString144()))) +
               ResourceStrings.LoadString145() + JsonSerializer.Serialize(selectedPageId ?? ResourceStrings.LoadString42()) +
               ResourceStrings.LoadString146();
    }

    /// <summary>
    /// Writes the whole tour to a folder, either the requested one or a new temporary folder for a
    /// preview export.
    /// </summary>
    private async Task<object> ExportAsync(JsonElement p, bool preview)
    {
        if (project.Scenes.Count == 0) throw new InvalidOperationException(ResourceStrings.LoadString375());
        // Scenes whose tiles need rebuilding are retiled first; when that changes the project it
        // becomes an undo step.
        if (await SceneTileRecovery.EnsureAsync(project, scene => PanoToolService.BuildTilesAsync(scene.PanoramaPath, scene.Id,
                new Progress<PanoProgress>(value => rpc.NotifyAsync(ResourceStrings.LoadString290(), new
                {
                    message = ResourceStrings.LoadString297() + scene.Name + ResourceStrings.LoadString298() + value.Message,
                    percent = value.Percent,
                    elementId = scene.Id
                })), closed.Token)))
            RecordHistory();
        var folder = preview
            ? Path.Combine(Path.GetTempPath(), ResourceStrings.LoadString376(), Guid.NewGuid().ToString(ResourceStrings.LoadString41()))
            : Path.GetFullPath(Str(p, ResourceStrings.LoadString289()));
        var exported = CloneProject();
        // The license request sees the exact clone and folder being exported; a granted export
        // also needs the viewer registration.
        var (allowed, reason, permit) = await LicenseService.RequestExportAsync(exported, folder);
        if (allowed && !await KrpanoRegistration.EnsureAsync(PlatformRuntime.DataRoot))
            throw new InvalidOperationException(ResourceStrings.LoadString377());
        // Without a license, exports of more than one scene are refused; a non-preview export also
        // needs the caller's flag.
        if (!allowed && exported.Scenes.Count > 1)
            throw new InvalidOperationException(reason + ResourceStrings.LoadString378());
        if (!allowed && !preview && !Flag(p, ResourceStrings.LoadString379()))
            throw new InvalidOperationException(reason + ResourceStrings.LoadString380());
        // Preview exports start at the selected scene; the option flag read from the request
        // applies only to non-preview exports.
        await Task.Run(() => KrpanoExporter.Export(exported, folder,
            Path.Combine(PlatformRuntime.ResourcesRoot, ResourceStrings.LoadString151()),
            new KrpanoExportOptions(false, preview ? selectedSceneId : null, permit,
                !preview && Flag(p, ResourceStrings.LoadString296()), 0L)));
        // On macOS a standalone launcher is added next to full exports only.
        if (!preview && OperatingSystem.IsMacOS())
            StandaloneLauncher.ExportMac(folder, Path.Combine(PlatformRuntime.ResourcesRoot, ResourceStrings.LoadString381(), ResourceStrings.LoadString382()));
        return new
        {
            path = Path.Combine(folder, ResourceStrings.LoadString383()),
            licensed = allowed,
            message = allowed ? ResourceStrings.LoadString385() : ResourceStrings.LoadString384()
        };
    }

    /// <summary>
    /// Exports the tour as video from a clone after validating the settings against it, and can be
    /// stopped through the cancel method.
    /// </summary>
    private async Task<object> ExportVideoAsync(JsonElement p)
    {
        var exported = CloneProject();
        var output = Path.GetFullPath(Str(p, ResourceStrings.LoadString289()));
        var settings = JsonSerializer.Deserialize<VideoExportSettings>(p.GetProperty(ResourceStrings.LoadString115()), RpcServer.Json) ??
                       throw new ArgumentException(ResourceStrings.LoadString386());
        VideoExporter.Validate(exported, settings);
        using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(closed.Token);
        mediaCancellation = cancellation;
        try
        {
            await rpc.NotifyAsync(ResourceStrings.LoadString290(), new
            {
                kind = ResourceStrings.LoadString299(),
                stage = ResourceStrings.LoadString387(),
                message = ResourceStrings.LoadString388(),
                percent = (double?)null
            });
            // The license check is bracketed by progress notifications, and a cancel during it
            // stops the export before it starts.
            var (allowed, reason, permit) = await LicenseService.RequestExportAsync(exported, output);
            await rpc.NotifyAsync(ResourceStrings.LoadString290(), new
            {
                kind = ResourceStrings.LoadString299(),
                stage = ResourceStrings.LoadString387(),
                message = allowed ? ResourceStrings.LoadString390() : ResourceStrings.LoadString389(),
                percent = (double?)null,
                licensed = allowed
            });
            cancellation.Token.ThrowIfCancellationRequested();
            // Without a license, more than one scene is refused; a single scene also needs the
            // caller's flag.
            if (!allowed && exported.Scenes.Count > 1)
                throw new InvalidOperationException(reason + ResourceStrings.LoadString391());
            if (!allowed && !Flag(p, ResourceStrings.LoadString379()))
                throw new InvalidOperationException(reason + ResourceStrings.LoadString392());
            await Task.Run(() => VideoExporter.ExportAsync(exported, output, settings, permit,
                new Progress<string>(message => rpc.NotifyAsync(ResourceStrings.LoadString290(), new { message })),
                cancellation.Token, Flag(p, ResourceStrings.LoadString300()),
                new Progress<VideoExportProgress>(progress => rpc.NotifyAsync(ResourceStrings.LoadString290(), new
                {
                    kind = ResourceStrings.LoadString299(),
                    message = progress.Message,
                    percent = progress.Percent,
                    stage = progress.Stage
                }))));
            return new { path = output, licensed = allowed };
        }
        finally
        {
            mediaCancellation = null;
        }
    }

    /// <summary>
    /// Lists hotspot icons from the first library folder that exists plus the project's own icons,
    /// dropping duplicates and files that no longer exist.
    /// </summary>
    private object[] HotspotIcons()
    {
        var library = new[]
        {
            Path.Combine(PlatformRuntime.ResourcesRoot, ResourceStrings.LoadString147(), ResourceStrings.LoadString148()),
            Path.Combine(PlatformRuntime.ResourcesRoot, ResourceStrings.LoadString149(), ResourceStrings.LoadString150(), ResourceStrings.LoadString148())
        }.FirstOrDefault(Directory.Exists);
        return (library == null ? Array.Empty<string>() : HotspotAnimation.LibraryFiles(library).ToArray())
            .Concat(project.UserHotspotIcons)
            .Distinct()
            .Where(File.Exists)
            .Select(IconEntry)
            .ToArray();
    }

    /// <summary>
    /// Returns the first of two viewer asset paths that exists, or the default string when neither
    /// does.
    /// </summary>
    private string FindViewerAsset()
    {
        return new[]
        {
            Path.Combine(PlatformRuntime.ResourcesRoot, ResourceStrings.LoadString151(), ResourceStrings.LoadString152(), ResourceStrings.LoadString153()),
            Path.Combine(PlatformRuntime.ResourcesRoot, ResourceStrings.LoadString149(), ResourceStrings.LoadString154(), ResourceStrings.LoadString155())
        }.FirstOrDefault(File.Exists) ?? ResourceStrings.LoadString42();
    }

    /// <summary>
    /// Reports local project files and folders that do not exist; remote paths and blank entries
    /// are not checked.
    /// </summary>
    private string FindMissingResources()
    {
        var missing = new HashSet<string>();
        // Returns each path unchanged, so the scan does not rewrite the clone it walks.
        string Check(string path, bool folder)
        {
            if (!string.IsNullOrWhiteSpace(path) && !ProjectResources.IsRemote(path) &&
                !(folder ? Directory.Exists(path) : File.Exists(path)))
                missing.Add(path);
            return path;
        }
        ProjectResources.Map(CloneProject(), path => Check(path, false), path => Check(path, true), null, null);
        // The message gives the total count but lists at most 8 paths; with none missing the
        // default string is returned.
        if (missing.Count != 0)
            return ResourceStrings.LoadString156() + missing.Count.ToString() + ResourceStrings.LoadString157() +
                   string.Join(ResourceStrings.LoadString125(), missing.Take(8));
        return ResourceStrings.LoadString42();
    }

    /// <summary>
    /// Reads the stored recent list; a missing or unreadable file or bad JSON gives an empty list.
    /// </summary>
    private object[] RecentProjects()
    {
        try
        {
            return (JsonSerializer.Deserialize<string[]>(File.ReadAllText(Path.Combine(PlatformRuntime.DataRoot, ResourceStrings.LoadString158()))) ??
                    Array.Empty<string>())
                .Select(path => (object)new
                {
                    path,
                    name = Path.GetFileName(path).Replace(ResourceStrings.LoadString287(), ResourceStrings.LoadString42())
                })
                .ToArray();
        }
        catch (Exception exception) when (exception is IOException or JsonException)
        {
            return Array.Empty<object>();
        }
    }

    /// <summary>
    /// Moves a path to the front of the recent list, which keeps at most 12 entries.
    /// </summary>
    private void RememberRecent(string path)
    {
        try
        {
            var file = Path.Combine(PlatformRuntime.DataRoot, ResourceStrings.LoadString158());
            var recent = new List<string>();
            if (File.Exists(file))
            {
                try
                {
                    // An unreadable or corrupt list is replaced by a new one rather than stopping
                    // the save.
                    recent = JsonSerializer.Deserialize<List<string>>(File.ReadAllText(file)) ?? new List<string>();
                }
                catch (Exception exception) when (exception is IOException or JsonException)
                {
                }
            }
            path = Path.GetFullPath(path);
            // Duplicates are matched case-insensitively on Windows and exactly elsewhere, so each
            // file appears once.
            recent.RemoveAll(item => item.Equals(path,
                OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
            recent.Insert(0, path);
            File.WriteAllText(file, JsonSerializer.Serialize(recent.Take(12)));
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // A write failure does not fail the open or save; it replaces editingMessage instead.
            editingMessage = ResourceStrings.LoadString159() + exception.Message;
        }
    }

    /// <summary>
    /// Rejects a loaded project before it replaces the open one: required collections must exist,
    /// ids must be well formed and unique, and editable values must pass ModelContract.
    /// </summary>
    private static void ValidateProject(TourProject tour)
    {
        PresentationValidation.ValidateProject(tour);
        if (tour.Scenes == null || tour.Groups == null || tour.Library is null || tour.UserHotspotIcons == null)
            throw new InvalidDataException(ResourceStrings.LoadString160());
        var sceneIds = new HashSet<string>();
        foreach (var group in tour.Groups)
            ValidateId(group.Id);
        foreach (var scene in tour.Scenes)
        {
            ValidateId(scene.Id);
            ValidateId(scene.GroupId, true);
            // Scene ids must be unique across the whole project.
            if (string.IsNullOrEmpty(scene.Id) || !sceneIds.Add(scene.Id))
                throw new InvalidDataException(ResourceStrings.LoadString161());
            if (scene.Elements == null || scene.PageElements == null || scene.SandTable is null || scene.InitialView is null)
                throw new InvalidDataException(ResourceStrings.LoadString162());
            // Elements and pages of one scene share a single id set, so a page cannot reuse an
            // element's id.
            var elementIds = new HashSet<string>();
            foreach (var element in scene.Elements)
            {
                ValidateId(element.Id);
                ValidateId(element.TargetSceneId, true);
                if (!elementIds.Add(element.Id))
                    throw new InvalidDataException(ResourceStrings.LoadString163());
            }
            foreach (var page in scene.PageElements)
            {
                ValidateId(page.Id);
                ValidateId(page.HotspotOwnerId, true);
                if (!elementIds.Add(page.Id))
                    throw new InvalidDataException(ResourceStrings.LoadString164());
            }
            // Every editable property of each element and page is checked with the same rules as
            // interactive edits.
            foreach (var item in scene.Elements.Cast<object>().Concat(scene.PageElements))
                foreach (var property in ModelContract.EditableProperties(item.GetType()))
                    ModelContract.Validate(property.Name, property.GetValue(item), item.GetType().Name);
        }
        foreach (var property in ModelContract.EditableProperties(typeof(TourProject)))
            ModelContract.Validate(property.Name, property.GetValue(tour), ResourceStrings.LoadString165());
    }

    /// <summary>
    /// A rectangle 24 across by 14 high centred on the given angles, with the vertical angles
    /// clamped to ±85: at atv 80 the edges are 73 and 85, not 87.
    /// </summary>
    private static List<PagePoint> DefaultCorners(double ath, double atv) =>
    [
        new PagePoint { Ath = ath - 12, Atv = Math.Clamp(atv - 7, -85d, 85d) },
        new PagePoint { Ath = ath + 12, Atv = Math.Clamp(atv - 7, -85d, 85d) },
        new PagePoint { Ath = ath + 12, Atv = Math.Clamp(atv + 7, -85d, 85d) },
        new PagePoint { Ath = ath - 12, Atv = Math.Clamp(atv + 7, -85d, 85d) }
    ];

    /// <summary>
    /// Builds new points so the copy and the source can be edited separately.
    /// </summary>
    private static List<PagePoint> Clone(List<PagePoint> points) =>
        points.Select(point => new PagePoint { Ath = point.Ath, Atv = point.Atv }).ToList();

    /// <summary>
    /// A key that is missing or holds anything other than a string, such as a number or null, gives
    /// the fallback.
    /// </summary>
    private static string Str(JsonElement p, string key, string fallback)
    {
        if (!p.TryGetProperty(key, out var value) || value.ValueKind != JsonValueKind.String)
            return fallback;
        return value.GetString()!;
    }

    /// <summary>
    /// Throws ArgumentException naming the key when the result is null or empty, so a present empty
    /// string is rejected too.
    /// </summary>
    private static string Str(JsonElement p, string key)
    {
        var value = Str(p, key, ResourceStrings.LoadString42());
        if (string.IsNullOrEmpty(value))
            throw new ArgumentException(ResourceStrings.LoadString166() + key);
        return value;
    }

    /// <summary>
    /// Only a JSON true counts; false, missing or a string such as "true" all give false.
    /// </summary>
    private static bool Flag(JsonElement p, string key) =>
        p.TryGetProperty(key, out var value) && value.ValueKind == JsonValueKind.True;

    /// <summary>
    /// Falls back when the key is missing or the number is not a 32-bit integer, such as 2.5; a
    /// non-number value makes TryGetInt32 throw.
    /// </summary>
    private static int Int(JsonElement p, string key, int fallback)
    {
        if (!p.TryGetProperty(key, out var value) || !value.TryGetInt32(out var number))
            return fallback;
        return number;
    }

    /// <summary>
    /// The fallback applies only to a missing key; a present value that is not a finite number,
    /// such as 1e400, throws ArgumentException.
    /// </summary>
    private static double Num(JsonElement p, string key, double fallback)
    {
        if (!p.TryGetProperty(key, out var value))
            return fallback;
        if (!value.TryGetDouble(out var number) || !double.IsFinite(number))
            throw new ArgumentException(ResourceStrings.LoadString167() + key);
        return number;
    }

    /// <summary>
    /// A missing key or a non-array gives an empty array; a null item throws ArgumentException and
    /// a non-string item throws from GetString.
    /// </summary>
    private static string[] Strs(JsonElement p, string key)
    {
        if (!p.TryGetProperty(key, out var value) || value.ValueKind != JsonValueKind.Array)
            return Array.Empty<string>();
        return value.EnumerateArray()
            .Select(item => item.GetString() ?? throw new ArgumentException(ResourceStrings.LoadString288()))
            .ToArray();
    }

    /// <summary>
    /// Enum.IsDefined rejects numbers without a named member, for example 99 for an enum whose
    /// members run from 0 to 2.
    /// </summary>
    private static TEnum EnumValue<TEnum>(JsonElement p, string key, TEnum fallback) where TEnum : struct, Enum
    {
        if (!p.TryGetProperty(key, out var value))
            return fallback;
        var result = JsonSerializer.Deserialize<TEnum>(value.GetRawText(), RpcServer.Json);
        if (!Enum.IsDefined(result))
            throw new ArgumentException(ResourceStrings.LoadString168() + key);
        return result;
    }

    /// <summary>
    /// Cancels closed first so the background loop leaves its wait, awaits it, and only then
    /// disposes the preview service and the token source.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        closed.Cancel();
        if (initializationTask != null)
        {
            try { await initializationTask; }
            catch (OperationCanceledException) { }
        }
        previewService?.Dispose();
        closed.Dispose();
    }

    /// <summary>
    /// Prefers a sibling file with the resource suffix when it exists, and reports the original
    /// path as preview unless an animation was resolved.
    /// </summary>
    private object IconEntry(string path)
    {
        var animated = Path.Combine(Path.GetDirectoryName(path)!, Path.GetFileNameWithoutExtension(path) + ResourceStrings.LoadString169());
        var icon = File.Exists(animated) ? animated : path;
        var animation = HotspotAnimation.Resolve(new SceneElement { IconPath = icon });
        return new
        {
            path = icon,
            preview = animation is null ? path : icon,
            animated = animation is not null,
            animation,
            name = Path.GetFileNameWithoutExtension(path),
            custom = project.UserHotspotIcons.Contains(path)
        };
    }

    /// <summary>
    /// Called by ValidateProject for group, scene, element and page ids, and for references that
    /// may be empty.
    /// </summary>
    internal static void ValidateId(string id, bool allowEmpty = false)
    {
        if (allowEmpty && id.Length == 0)
            return;
        // Ids are 1 to 128 characters of ASCII letters, digits, underscore or hyphen. An empty
        // id passes only with allowEmpty.
        if (id.Length is < 1 or > 128 ||
            id.Any(character => !char.IsAsciiLetterOrDigit(character) && character != '_' && character != '-'))
            throw new InvalidDataException(ResourceStrings.LoadString170());
    }
}
