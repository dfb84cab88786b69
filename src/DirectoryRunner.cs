/*
 * Walks a directory tree depth first and calls a delegate with the full path of each file that
 * matches a search pattern. The files of a folder are handed over before its subfolders are
 * entered, and each subfolder gets a new runner with the same pattern, delegate and flags. With
 * the flags set, a hidden folder is skipped along with everything under it, and hidden files are
 * passed over one by one. Exceptions from the file system calls or from the delegate are not
 * caught, so they end the walk.
 */
namespace Zentevo.Tools
{
    public class DirectoryRunner
    {
        public delegate void RunningFileNameDelegate(string filename);

        private RunningFileNameDelegate _fileRunner;
        private string _directory;
        /// <summary>
        /// Handed to Directory.GetFiles as one search pattern; it is not split here.
        /// </summary>
        private string _patterns;
        private bool _ignoreHiddenDirectories;
        private bool _ignoreHiddenFiles;

        /// <summary>
        /// With this constructor both hidden flags stay false, so hidden folders and files are
        /// visited.
        /// </summary>
        public DirectoryRunner(string directory, string patterns, RunningFileNameDelegate fileRunner)
        {
            this._directory = directory;
            this._patterns = patterns;
            this._fileRunner = fileRunner;
        }

        public DirectoryRunner(string directory, string patterns, RunningFileNameDelegate fileRunner, bool ignoreHiddenDirectories, bool ignoreHiddenFiles)
            : this (directory, patterns, fileRunner)
        {
            this._ignoreHiddenDirectories = ignoreHiddenDirectories;
            this._ignoreHiddenFiles = ignoreHiddenFiles;
        }

        public void RunFiles()
        {
            // process current path
            if (this._ignoreHiddenDirectories)
            {
                System.IO.DirectoryInfo currentDirectory = new System.IO.DirectoryInfo(this._directory);
                // OR-ing in Hidden leaves the value unchanged only when the Hidden bit is already
                // set, so this test is true for a hidden folder.
                if ((currentDirectory.Attributes | System.IO.FileAttributes.Hidden) == currentDirectory.Attributes)
                    return;
            }

            string[] files = System.IO.Directory.GetFiles(_directory, _patterns);

            foreach ( string filename in files )
            {
                if (this._ignoreHiddenFiles)
                {
                    System.IO.FileInfo currentFile = new System.IO.FileInfo(filename);
                    if ((currentFile.Attributes | System.IO.FileAttributes.Hidden) == currentFile.Attributes)
                    {
                        continue;
                    }
                }
                    
                _fileRunner(filename);
            }

            // walk through subdirectories
            string[] directories = System.IO.Directory.GetDirectories(_directory);

            foreach ( string directory in directories )
            {
                DirectoryRunner directoryRunner = new DirectoryRunner(directory, _patterns, _fileRunner, this._ignoreHiddenDirectories, this._ignoreHiddenFiles);
                directoryRunner.RunFiles();
            }
        }
    }
}
