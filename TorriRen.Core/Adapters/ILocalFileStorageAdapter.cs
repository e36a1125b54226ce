/*
 * Resolves, lists and deletes files under an app-local root, grouped into fixed category folders
 * that LocalStorageDirectory names.
 */
using System.IO;
using System.Threading.Tasks;
using MvvmCross;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface ILocalFileStorageAdapter
    {
        Task<string> GetLocalFilePathAsync(string fileName);
        /// <summary>
        /// The path elements are joined below the category folder; LocalFileStorageAdapter decides
        /// which of those folders get created.
        /// </summary>
        Task<string> GetLocalFilePathAsync(LocalStorageDirectory directory, params string[] pathElements);
        Task<FileInfo[]> GetFilesAsync(LocalStorageDirectory directory, params string[] pathElements);
        Task<DirectoryInfo[]> GetDirectoriesAsync(LocalStorageDirectory directory, params string[] pathElements);
        Task DeleteAsync(string filePath);
        Task DeleteAsync(LocalStorageDirectory directory);
        /// <summary>
        /// Maps a category to its bare folder name, not to a full path.
        /// </summary>
        string GetDirectoryName(LocalStorageDirectory directory);
    }

    [Preserve(AllMembers = true)]
    public enum LocalStorageDirectory
    {
        PDFs,
        Signatures,
        Photos,
        AudioRecords,
    }
}
