/*
 * Stores files under persistentDataPath/baseFolder/items and uses empty marker files in a sibling
 * temp folder to detect interrupted writes. Save creates a marker, writes the real file and then
 * deletes the marker. IsExists reports a file only when no marker remains for it. CleanTempFiles
 * removes both the marker and the item for every leftover marker. The other methods read, list,
 * delete or resolve paths inside the items folder.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using TeldaRen;

namespace TalreBex.AssetsManagment
{
    public class FileSaver
    {
        private readonly string baseFolder;

        /// <summary>
        /// The items folder under persistentDataPath, where the data files live.
        /// </summary>
        private readonly string fullBaseFolder;
        /// <summary>
        /// The temp folder under persistentDataPath, which holds the empty marker files that share
        /// names with the item files being written.
        /// </summary>
        private readonly string fullTempBaseFolderFull;

        public FileSaver(string baseFolder)
        {
            this.baseFolder = baseFolder;
            fullBaseFolder = System.IO.Path.Combine(Application.persistentDataPath, Path.Combine(baseFolder, "items"));
            fullTempBaseFolderFull = System.IO.Path.Combine(Application.persistentDataPath, Path.Combine(baseFolder, "temp"));
        }

        /// <summary>
        /// Any existing file is deleted first. The empty marker is written before the real bytes,
        /// so an interruption between those steps leaves a marker that IsExists and CleanTempFiles
        /// detect.
        /// </summary>
        public void Save(string localPath, byte[] raw)
        {
            var fullPath = System.IO.Path.Combine(fullBaseFolder, localPath);
            var tempFullPath = System.IO.Path.Combine(fullTempBaseFolderFull, localPath);

            try
            {
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }

                if (!Directory.Exists(fullTempBaseFolderFull))
                {
                    Directory.CreateDirectory(fullTempBaseFolderFull);
                }
                File.WriteAllBytes(tempFullPath, new byte[0]);


                if (!Directory.Exists(fullBaseFolder))
                {
                    Directory.CreateDirectory(fullBaseFolder);
                }

                File.WriteAllBytes(fullPath, raw);

                if (File.Exists(tempFullPath))
                {
                    File.Delete(tempFullPath);
                }
            }
            catch (Exception)
            {
                // On any failure both the partial item and its marker are removed before the
                // exception is rethrown, so no half-written file stays readable.
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
                if (File.Exists(tempFullPath))
                {
                    File.Delete(tempFullPath);
                }
                throw;
            }
        }

        /// <summary>
        /// False while a marker exists, so a file whose Save did not finish counts as absent even
        /// when its bytes are on disk.
        /// </summary>
        public bool IsExists(string localPath)
        {
            var fullPath = System.IO.Path.Combine(fullBaseFolder, localPath);
            var tempFullPath = System.IO.Path.Combine(fullTempBaseFolderFull, localPath);

            bool isExists = File.Exists(fullPath);
            bool isTempExists = File.Exists(tempFullPath);

            return isExists && !isTempExists;
        }

        /// <summary>
        /// Returns bare file names from the top level of the items folder, or an empty list when
        /// the folder does not exist. Markers are not checked here.
        /// </summary>
        public List<string> GetFiles()
        {
            var res = new List<string>();
            if (!Directory.Exists(fullBaseFolder))
            {
                return res;
            }
            var pathses = Directory.GetFiles(fullBaseFolder);
            for (int i = 0; i < pathses.Length; i++)
            {
                res.Add(System.IO.Path.GetFileName(pathses[i]));
            }
            return res;
        }

        /// <summary>
        /// Returns the names of all markers found, including any whose deletion then failed. Those
        /// failures are logged, not thrown.
        /// </summary>
        public List<string> CleanTempFiles()
        {
            var res = new List<string>();
            if (!Directory.Exists(fullTempBaseFolderFull))
            {
                return res;
            }
            var tempPathses = Directory.GetFiles(fullTempBaseFolderFull);
            for (int i = 0; i < tempPathses.Length; i++)
            {
                var fileName = Path.GetFileName(tempPathses[i]);
                if (fileName != null)
                {
                    res.Add(fileName);
                    var fullPath = System.IO.Path.Combine(fullBaseFolder, fileName);
                    var tempFullPath = System.IO.Path.Combine(fullTempBaseFolderFull, fileName);
                    try
                    {
                        if (File.Exists(fullPath))
                        {
                            File.Delete(fullPath);
                        }
                        File.Delete(tempFullPath);
                        LLogger.Current.Debug(string.Format("[FileSaver] CleanTempFiles. clean fileName: '{0}'", fileName));
                    }
                    catch (Exception exception)
                    {
                        LLogger.Current.Error(string.Format("[FileSaver] CleanTempFiles for '{1}' file  raise error {0}", exception, fullPath));
                    }
                }
                else
                {
                    LLogger.Current.Error(string.Format("[FileSaver] CleanTempFiles for '{0}' file  can get folder", tempPathses[i]));
                }
            }
            return res;
        }

        /// <summary>
        /// Removes only the item file. A matching marker in temp is left alone.
        /// </summary>
        public void Delete(string localPath)
        {
            LLogger.Current.Debug(string.Format("[FileSaver] Delete {0} file for '{1}' folder", localPath, baseFolder));
            var fullPath = System.IO.Path.Combine(fullBaseFolder, localPath);
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        /// <summary>
        /// Deletes the top-level files in both the items and temp folders but leaves the folders
        /// themselves.
        /// </summary>
        public void DeleteAll()
        {
            if (Directory.Exists(fullBaseFolder))
            {
                var pathses = Directory.GetFiles(fullBaseFolder);
                for (int i = 0; i < pathses.Length; i++)
                {
                    File.Delete(pathses[i]);
                }
            }

            if (Directory.Exists(fullTempBaseFolderFull))
            {
                var pathses = Directory.GetFiles(fullTempBaseFolderFull);
                for (int i = 0; i < pathses.Length; i++)
                {
                    File.Delete(pathses[i]);
                }
            }
        }

        /// <summary>
        /// Returns the path relative to persistentDataPath. For example, baseFolder "cache" and
        /// "a.json" give "cache/items/a.json", using the platform's separator.
        /// </summary>
        public string GetRelativeFromPersistentDataPath(string localPath)
        {
            return System.IO.Path.Combine(Path.Combine(baseFolder, "items"), localPath);
        }

        public string GetFullPath(string localPath)
        {
            var fullPath = System.IO.Path.Combine(fullBaseFolder, localPath);
            return fullPath;
        }

        /// <summary>
        /// Returns null when the file does not exist. Unlike IsExists, it does not check for a
        /// marker.
        /// </summary>
        public string LoadText(string localPath)
        {
            var fullPath = Path.Combine(fullBaseFolder, localPath);
            if (!File.Exists(fullPath))
            {
                return null;
            }
            string text = File.ReadAllText(fullPath);
            return text;
        }

        public byte[] LoadBytes(string localPath)
        {
            var fullPath = Path.Combine(fullBaseFolder, localPath);
            if (!File.Exists(fullPath))
            {
                return null;
            }
            byte[] raw = File.ReadAllBytes(fullPath);
            return raw;
        }
    }
}
