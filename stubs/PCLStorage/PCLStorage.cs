// Stand-in for the PCLStorage library (not served here): the app's local folder and its files,
// as real folders and files on disk, with only the members that the app calls.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Only two of PCLStorage's collision options exist in this stub; the library also has
    /// GenerateUniqueName and FailIfExists.
    /// </summary>
    public enum CreationCollisionOption
    {
        OpenIfExists,
        ReplaceExisting
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public interface IFile
    {
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
        Task DeleteAsync();
    }

    public interface IFolder
    {
        string Path { get; }
        Task<IFolder> GetFolderAsync(string name);
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        /// <summary>
        /// The app's local folder: a folder named after the running program under
        /// LocalApplicationData (XDG_DATA_HOME on Linux), created if missing.
        /// </summary>
        public IFolder LocalStorage
        {
            get
            {
                string app = Assembly.GetEntryAssembly()?.GetName().Name ?? "App";
                string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), app);
                return new FileSystemFolder(Directory.CreateDirectory(path).FullName);
            }
        }
    }

    public class FileSystemFolder : IFolder
    {
        public FileSystemFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Task<IFolder> GetFolderAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException("Folder not found: " + path);
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        /// <summary>
        /// The option is ignored here, so an existing folder is kept and opened; in PCLStorage,
        /// ReplaceExisting deletes the folder and creates it again.
        /// </summary>
        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            string path = System.IO.Path.Combine(Path, desiredName);
            return Task.FromResult<IFolder>(new FileSystemFolder(Directory.CreateDirectory(path).FullName));
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (File.Exists(path))
                return Task.FromResult(ExistenceCheckResult.FileExists);
            if (Directory.Exists(path))
                return Task.FromResult(ExistenceCheckResult.FolderExists);
            return Task.FromResult(ExistenceCheckResult.NotFound);
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            string path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(path))
                File.Create(path).Dispose();
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        public Task<IFile> GetFileAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found: " + path, path);
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }
    }

    public class FileSystemFile : IFile
    {
        public FileSystemFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess)
        {
            if (fileAccess == FileAccess.Read)
                return Task.FromResult<Stream>(File.OpenRead(Path));
            return Task.FromResult<Stream>(new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite));
        }

        public Task DeleteAsync()
        {
            File.Delete(Path);
            return Task.CompletedTask;
        }
    }
}
