/*
 * Moves an unpacked plugin into the folder it runs from. Each pass runs once in the constructor
 * and then on a configured interval. A pass does nothing when no plugins folder is configured,
 * when PluginLoadWorker is mid-load, or when no loaded version exists. It installs when the
 * versions differ or when an installed DLL is missing. A running plugin is killed first only if
 * hot update is enabled. The old folder is then deleted and the loaded folder moved into its
 * place.
 */
using System;
using System.IO;
using System.Linq;
using Awesome.Worker.Base;
using App.Extensions;
using App.Helpers;
using App.Helpers.IikoFront;
using App.Helpers.Plugin;
using Serilog;
using AppContext = App.AppContext;

namespace PluginUpdaterService.Workers.Plugin
{
    /// <summary>
    /// Переносит распакованный плагин в папку запуска, если все проверки пройдены.
    /// </summary>
    internal sealed class PluginInstallWorker : BaseWorker
    {
        /// <summary>
        /// The interval is read from configuration through the whole member chain, so construction
        /// throws if any part of it is null.
        /// </summary>
        public PluginInstallWorker() :
            base(nameof(PluginInstallWorker), AppContext.UpdaterConfig.WorkersConfig.UpdatePluginWorkers.PluginInstallInterval)
        {
            // PluginLoadWorker creates this worker before its own first pass, so this pass sees
            // IsLoading as false and works with whatever was loaded earlier.
            Elapsed();
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(AppContext.UpdaterConfig?.PluginsFolderPath))
                {
                    return;
                }
                // This prevents moving a folder that the load worker is still deleting or
                // unpacking.
                if (PluginLoadWorker.IsLoading)
                {
                    return;
                }
                var loadedVersion = PluginVersionHelper.GetLoadedVersion();
                var installedVersion = PluginVersionHelper.GetInstalledVersion();
                if (string.IsNullOrWhiteSpace(loadedVersion))
                {
                    return;
                }

                // The check short-circuits: integrity is only checked when the two versions are
                // equal, so a version change installs without comparing files.
                if (loadedVersion != installedVersion || !CheckPluginIntegrity())
                {
                    // Without access to process instances, installation waits until the front
                    // process is not running at all.
                    if (!PluginProcessHelper.CheckAccessWin32ProcessInstances())
                    {
                        if (IikoFrontProcessHelper.IsFrontRun)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // If the plugin is not running, installation goes ahead without killing
                        // anything.
                        if (PluginProcessHelper.PluginRun)
                        {
                            if (CheckHotUpdateAccess())
                            {
                                // The worker kills the plugin and waits for it to exit before the
                                // folder delete below.
                                PluginProcessHelper.KillPluginProcessAndWaitExit();
                                Log.Information("When installing {PluginProjectName}, hot update function was activated.",
                                    "iiko-universal-communicator");
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    try
                    {
                        // This delete must succeed before the move, because Directory.Move fails
                        // when the destination already exists.
                        Directory.Delete(PluginPathHelper.PluginFolder, true);
                    }
                    catch (DirectoryNotFoundException)
                    {
                    }
                    catch (IOException ex)
                    {
                        // DirectoryNotFoundException derives from IOException and is caught first.
                        // A missing folder, as on a first install, continues to the move; any
                        // other IO failure ends this pass.
                        Log.Information("When deleting old version plugin {PluginFolder} an error accured: {ErrorMessage}",
                            PluginPathHelper.PluginFolder,
                            ex.Message);
                        return;
                    }

                    try
                    {
                        // After the move, the loaded folder no longer exists at its old path.
                        Directory.Move(PluginPathHelper.PluginLoadedFolder, PluginPathHelper.PluginFolder);
                    }
                    catch (IOException ex)
                    {
                        Log.Information("When moving loaded plugin {PluginLoadedFolder} an error occurred: {ErrorMessage}",
                            PluginPathHelper.PluginLoadedFolder,
                            ex.Message);
                        return;
                    }

                    Log.Warning("{PluginProjectName} version {LoadedVersion} installed",
                        "iiko-universal-communicator",
                        loadedVersion);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Returns the configured HotUpdatePlugin flag. False means a running plugin blocks
        /// installation.
        /// </summary>
        private bool CheckHotUpdateAccess()
        {
            if (!AppContext.UpdaterConfig.HotUpdatePlugin)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Lists the top-level DLL names in the loaded folder and returns false if any is missing
        /// from the installed folder. Only the installed path is tested; file contents and
        /// subfolders are not. For example, if the loaded folder has a.dll and b.dll but the
        /// installed folder has only a.dll, the result is false.
        /// </summary>
        private bool CheckPluginIntegrity()
        {
            if (Directory
                .GetFiles(PluginPathHelper.PluginLoadedFolder, "*.dll", SearchOption.TopDirectoryOnly)
                .Select(path => Path.GetFileName(path))
                .Select(path => new
                {
                    LoadedFilePath = Path.Combine(PluginPathHelper.PluginLoadedFolder, path),
                    InstalledFilePath = Path.Combine(PluginPathHelper.PluginFolder, path)
                })
                .Any(item => !File.Exists(item.InstalledFilePath)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads plugin_state.xml from the configs folder. Returns an empty PluginState when the
        /// folder setting is blank, the file is missing, or reading or deserializing throws.
        /// </summary>
        private PluginState GetPluginState()
        {
            try
            {
                var configFolderPath = PluginPathHelper.PluginConfigsFolderPath;
                if (string.IsNullOrWhiteSpace(configFolderPath))
                {
                    return new PluginState();
                }
                var pluginStateFile = Path.Combine(configFolderPath, "plugin_state.xml");
                if (string.IsNullOrWhiteSpace(pluginStateFile))
                {
                    return new PluginState();
                }
                if (File.Exists(pluginStateFile) == false)
                {
                    return new PluginState();
                }
                var xml = File.ReadAllText(pluginStateFile);
                return xml.FromXml<PluginState>();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                return new PluginState();
            }
        }
    }

    /// <summary>
    /// Deserialization target for plugin_state.xml, holding only the current screen.
    /// </summary>
    public class PluginState
    {
        public string CurrentScreen { get; set; }
    }
}
