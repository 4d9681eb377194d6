/*
 * Deletes log files older than 30 days, once synchronously at construction and then hourly.
 * Elapsed collects files matching several name fragments in the service log folder and in one
 * other log folder found by a helper. DeleteFiles then removes them one at a time, logging each
 * deletion and each per-file failure separately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Awesome.Worker.Base;
using App.Helpers.IikoFront;
using App.Helpers.Updater;
using Serilog;


namespace PluginUpdaterService.Workers.Plugin
{
    /// <summary>
    /// Очищает старые датированные логи.
    /// </summary>
    internal sealed class OldLogsClearingWorker : BaseWorker
    {
        public OldLogsClearingWorker() :
            base(nameof(OldLogsClearingWorker), TimeSpan.FromHours(1))
        {
            Elapsed();
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                var filesPaths = new List<string>();

                filesPaths.AddRange(FindOldFiles(UpdaterPathHelper.ServiceLogsFolderPath, "SetUp"));
                filesPaths.AddRange(FindOldFiles(UpdaterPathHelper.ServiceLogsFolderPath, "PluginUpdaterService"));
                // "*UpdaterService*" also matches files whose names contain
                // "PluginUpdaterService", so such files are listed twice. The File.Exists check in
                // DeleteFiles skips the second entry.
                filesPaths.AddRange(FindOldFiles(UpdaterPathHelper.ServiceLogsFolderPath, "UpdaterService"));
                // The helper's result may be blank, and FindOldFiles returns an empty sequence in
                // that case.
                filesPaths.AddRange(FindOldFiles(IikoFrontPathHelper.SearchIikoPluginsLogsFolder(), "UpdaterService"));

                DeleteFiles(filesPaths);
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        private void DeleteFiles(IEnumerable<string> filePaths)
        {
            foreach (var filePath in filePaths)
            {
                if (File.Exists(filePath))
                {
                    // Each file has its own try, so a locked file does not stop deletion of the
                    // rest.
                    try
                    {
                        // The creation time is read before deleting, since it cannot be read
                        // afterwards for the log entry.
                        var creationTime = File.GetCreationTime(filePath);
                        File.Delete(filePath);
                        Log.Information("When deleting old files, {Path} with creation date {CreationTime} was deleted.", filePath, creationTime);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, ex.Message);
                    }
                }
            }
        }

        private IEnumerable<string> FindOldFiles(string folderPath, string searchSubString)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                return Enumerable.Empty<string>();
            }

            if (Directory.Exists(folderPath))
            {
                // The fragment is wrapped in wildcards, so "SetUp" matches any file name that
                // contains it.
                var searchPattern = $"*{searchSubString}*";
                // This limit is compared with local creation times. For example, on day 40 the
                // limit is day 10, so a file created on day 9 is returned and one created on day
                // 11 is not.
                var dateLimit = DateTime.Now.AddDays(-30);
                var directoryInfo = new DirectoryInfo(folderPath);

                // GetFiles runs here, and Where and Select are evaluated when Elapsed calls
                // AddRange. If the folder is removed after the Exists check,
                // DirectoryNotFoundException is thrown and Elapsed swallows it.
                return directoryInfo.GetFiles(searchPattern).Where(item => item.CreationTime < dateLimit)
                    .Select(item => item.FullName);
            }
            return Enumerable.Empty<string>();
        }
    }
}
