// Small working replacement for XNA's Storage: a storage device whose containers are folders in the user's
// data directory.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The storage device: always connected, chosen at once for any pad.
    /// </summary>
    public sealed class StorageDevice
    {
        /// <summary>
        /// The folder holding the containers. A test may point it elsewhere.
        /// </summary>
        public static string RootDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDomain.CurrentDomain.FriendlyName);

        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Completes at once: the callback runs before this returns.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((Result)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Complete(new StorageContainer(Path.Combine(RootDirectory, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((Result)result).Value;
        }

        private static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            Result result = new Result(value, state);
            if (callback != null)
                callback(result);
            return result;
        }

        /// <summary>
        /// A finished operation and what it gave.
        /// </summary>
        private sealed class Result : IAsyncResult
        {
            public readonly object Value;
            private readonly object state;
            private readonly ManualResetEvent done = new ManualResetEvent(true);

            public Result(object value, object state)
            {
                Value = value;
                this.state = state;
            }

            public object AsyncState { get { return state; } }
            public WaitHandle AsyncWaitHandle { get { return done; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    /// <summary>
    /// A folder of files, created when the container is opened.
    /// </summary>
    public sealed class StorageContainer : IDisposable
    {
        private readonly string path;

        internal StorageContainer(string path)
        {
            this.path = path;
            Directory.CreateDirectory(path);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(path, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(path, file));
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(path, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(path, file), mode);
        }

        public void Dispose()
        {
        }
    }
}
