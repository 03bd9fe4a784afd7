namespace Ixdalin.Foundation.FileSystem;

/// <summary>
/// The file system calls of the actors, behind one class that a test can replace.
/// </summary>
public class FileSystemAdapter
{
    public virtual string Combine(params string[] paths) => Path.Combine(paths);

    public virtual string GetFileName(string path) => Path.GetFileName(path);

    /// <summary>
    /// True for an existing file or folder.
    /// </summary>
    public virtual bool Exists(string path) => File.Exists(path) || Directory.Exists(path);

    public virtual DirectoryInfo CreateDirectory(string path) => Directory.CreateDirectory(path);

    public virtual void Delete(string path) => File.Delete(path);
}
