/*
 * Implements local file storage on the device file system; every path is the root, then a category
 * folder from GetDirectoryName, then any sub-elements. All work runs synchronously and comes back
 * as already completed tasks. Path lookup creates a missing parent folder, listing returns an
 * empty array when the folder is missing, and the deletes do nothing when the target is absent, so
 * callers need no existence checks. The root is the user's documents folder unless the constructor
 * is given one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public class LocalFileStorageAdapter : ILocalFileStorageAdapter
    {
        #region Properties

        private string RootDirectory { get; }

        #endregion

        #region Constructors and destructor

        public LocalFileStorageAdapter()
        {
            // SpecialFolderOption.Create makes sure the documents folder exists before it becomes
            // the root.
            RootDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments,
                                                      Environment.SpecialFolderOption.Create);
        }

        public LocalFileStorageAdapter(string rootDirectory)
        {
            // Used as given; nothing here checks this directory or creates it.
            RootDirectory = rootDirectory;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Example: Photos with ("a", null, "b.jpg") gives root/Photos/a/b.jpg, because null
        /// elements are dropped.
        /// </summary>
        private string CombinePath(LocalStorageDirectory directory, string[] pathElements)
        {
            // Reached only when a caller passes a null array outright; an omitted params list
            // arrives as an empty array and takes the path below.
            if (pathElements == null)
            {
                return Path.Combine(RootDirectory, GetDirectoryName(directory));
            }

            var pathsToCombine = new List<string>(2 + pathElements.Length)
            {
                RootDirectory,
                GetDirectoryName(directory)
            };
            pathsToCombine.AddRange(pathElements.Where(pe => pe != null));
            return Path.Combine(pathsToCombine.ToArray());
        }

        #endregion

        #region Interface impl. of ILocalFileStorageAdapter

        public Task<string> GetLocalFilePathAsync(string fileName)
        {
            // Puts the name directly under the root, not in a category folder, and creates
            // nothing.
            return Task.FromResult(Path.Combine(RootDirectory, fileName));
        }

        public Task<string> GetLocalFilePathAsync(LocalStorageDirectory directory, params string[] pathElements)
        {
            var fullDir = CombinePath(directory, pathElements);
            // Only the parent of the final element is created. With no path elements that parent
            // is the root, so the category folder itself is not created.
            var parent = Directory.GetParent(fullDir);
            if (!parent.Exists)
            {
                parent.Create();
            }

            return Task.FromResult(fullDir);
        }

        public Task<FileInfo[]> GetFilesAsync(LocalStorageDirectory directory,
                                                     params string[] pathElements)
        {
            var dir = new DirectoryInfo(CombinePath(directory, pathElements));

            if (!dir.Exists)
            {
                return Task.FromResult(Array.Empty<FileInfo>());
            }

            // GetFiles lists only this folder's top level, not its subfolders.
            return Task.FromResult(dir.GetFiles());
        }

        public Task<DirectoryInfo[]> GetDirectoriesAsync(LocalStorageDirectory directory,
                                                                params string[] pathElements)
        {
            var dir = new DirectoryInfo(CombinePath(directory, pathElements));

            if (!dir.Exists)
            {
                return Task.FromResult(Array.Empty<DirectoryInfo>());
            }

            return Task.FromResult(dir.GetDirectories());
        }

        public Task DeleteAsync(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            return Task.CompletedTask;
        }

        public Task DeleteAsync(LocalStorageDirectory directory)
        {
            var dir = Path.Combine(RootDirectory, GetDirectoryName(directory));
            if (!Directory.Exists(dir))
            {
                return Task.CompletedTask;
            }

            // Recursive: removes the whole category folder together with all of its contents.
            Directory.Delete(dir, true);
            return Task.CompletedTask;
        }

        public string GetDirectoryName(LocalStorageDirectory directory)
        {
            switch (directory)
            {
            case LocalStorageDirectory.PDFs:
                return "PDFs";
            case LocalStorageDirectory.Signatures:
                return "Signatures";
            case LocalStorageDirectory.Photos:
                return "Photos";
            case LocalStorageDirectory.AudioRecords:
                // The folder name here differs from the enum member name.
                return "WavAudio";
            default:
                // Any value outside the four members, such as a cast integer, throws here, and so
                // does every path method that calls this.
                throw new ArgumentException($"Directory \"{directory}\" is not supported");
            }
        }

        #endregion
    }
}
