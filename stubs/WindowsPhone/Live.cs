// Live SDK stand-in. The sign-in button is a plain stand-in of the sign-in service: a tap signs the
// account named by the LIVE_USER setting (default: this machine's user) in, the next tap signs it
// out. LiveConnectClient is a small working replacement of the cloud-storage service that keeps its
// folders and files in a folder on this machine (setting LIVE_STORE, default <temp>/live-store).
// Every completion is raised later through the dispatcher, never inside the call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;

namespace Microsoft.Live
{
    public enum LiveConnectSessionStatus { Unknown, Connected, NotConnected }

    public class LiveConnectSession
    {
        /// <summary>
        /// The session holds only a user name, unlike the real LiveConnectSession, which carries an
        /// access token and its expiry.
        /// </summary>
        internal LiveConnectSession(string user)
        {
            User = user;
        }

        internal string User { get; private set; }
    }

    public class LiveConnectException : Exception
    {
        public LiveConnectException(string message) : base(message)
        {
        }
    }

    public class LiveOperationCompletedEventArgs : EventArgs
    {
        internal LiveOperationCompletedEventArgs(IDictionary<string, object> result, Exception error, object userState)
        {
            Result = result;
            Error = error;
            UserState = userState;
        }

        public IDictionary<string, object> Result { get; private set; }
        public Exception Error { get; private set; }
        public object UserState { get; private set; }
    }

    public class LiveDownloadCompletedEventArgs : EventArgs
    {
        internal LiveDownloadCompletedEventArgs(Stream result, Exception error, object userState)
        {
            Result = result;
            Error = error;
            UserState = userState;
        }

        public Stream Result { get; private set; }
        public Exception Error { get; private set; }
        public object UserState { get; private set; }
    }

    // Folder ids are "folder." and file ids "file." followed by the path under the account's root.
    public class LiveConnectClient
    {
        private const string Root = "me/skydrive";

        public LiveConnectClient(LiveConnectSession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            Session = session;
        }

        public LiveConnectSession Session { get; private set; }

        public event EventHandler<LiveOperationCompletedEventArgs> GetCompleted;
        public event EventHandler<LiveOperationCompletedEventArgs> PostCompleted;
        public event EventHandler<LiveOperationCompletedEventArgs> UploadCompleted;
        public event EventHandler<LiveDownloadCompletedEventArgs> DownloadCompleted;

        internal static string StoreFolder
        {
            get { return Environment.GetEnvironmentVariable("LIVE_STORE") ?? Path.Combine(Path.GetTempPath(), "live-store"); }
        }

        public void GetAsync(string path)
        {
            GetAsync(path, null);
        }

        public void GetAsync(string path, object userState)
        {
            Complete(() => GetCompleted, userState, () =>
            {
                path = path.Trim('/');
                if (path == "me")
                {
                    string[] names = Session.User.Split(new[] { ' ' }, 2);
                    return new Dictionary<string, object>
                    {
                        { "id", "user." + Session.User.Replace(' ', '.') },
                        { "name", Session.User },
                        { "first_name", names[0] },
                        { "last_name", names.Length > 1 ? names[1] : "" }
                    };
                }
                // Only "me" and a folder's "/files" listing are answered; any other path fails as
                // not found, such as a bare folder id whose properties the real service returns.
                if (!path.EndsWith("/files"))
                {
                    throw NotFound(path);
                }
                string folder = Folder(path.Substring(0, path.Length - "/files".Length));
                // Each listed item has only an id and a name, while the real service returns
                // further properties such as its type.
                var data = new DirectoryInfo(folder).EnumerateFileSystemInfos()
                    .OrderBy(i => i.CreationTimeUtc).ThenBy(i => i.Name)
                    .Select(i => (object)new Dictionary<string, object>
                    {
                        { "id", (i is DirectoryInfo ? "folder." : "file.") + Relative(i.FullName) },
                        { "name", i.Name }
                    })
                    .ToList();
                return new Dictionary<string, object> { { "data", data } };
            });
        }

        public void PostAsync(string path, IDictionary<string, object> body)
        {
            PostAsync(path, body, null);
        }

        public void PostAsync(string path, IDictionary<string, object> body, object userState)
        {
            Complete(() => PostCompleted, userState, () =>
            {
                string name = (string)body["name"];
                string folder = Path.Combine(Folder(path.Trim('/')), name);
                if (Directory.Exists(folder) || File.Exists(folder))
                {
                    throw new LiveConnectException("The resource could not be created. The resource '" + name + "' already exists.");
                }
                Directory.CreateDirectory(folder);
                return new Dictionary<string, object> { { "id", "folder." + Relative(folder) }, { "name", name } };
            });
        }

        public void UploadAsync(string path, string fileName, Stream inputStream)
        {
            UploadAsync(path, fileName, inputStream, null);
        }

        public void UploadAsync(string path, string fileName, Stream inputStream, object userState)
        {
            var content = new MemoryStream();
            inputStream.CopyTo(content);
            Complete(() => UploadCompleted, userState, () =>
            {
                string file = Path.Combine(Folder(path.Trim('/')), fileName);
                File.WriteAllBytes(file, content.ToArray());
                return new Dictionary<string, object> { { "id", "file." + Relative(file) }, { "name", fileName } };
            });
        }

        public void DownloadAsync(string path, object userState)
        {
            Dispatcher.Current.BeginInvoke(() =>
            {
                Stream result = null;
                Exception error = null;
                try
                {
                    path = path.Trim('/');
                    string id = path.EndsWith("/content") ? path.Substring(0, path.Length - "/content".Length) : path;
                    string file = id.StartsWith("file.") ? Full(id.Substring("file.".Length)) : null;
                    if (file == null || !File.Exists(file))
                    {
                        throw NotFound(path);
                    }
                    result = new MemoryStream(File.ReadAllBytes(file));
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                DownloadCompleted?.Invoke(this, new LiveDownloadCompletedEventArgs(result, error, userState));
            });
        }

        // The handlers attached when the work is done are the ones told.
        private void Complete(Func<EventHandler<LiveOperationCompletedEventArgs>> handlers, object userState, Func<IDictionary<string, object>> operation)
        {
            Dispatcher.Current.BeginInvoke(() =>
            {
                IDictionary<string, object> result = null;
                Exception error = null;
                try
                {
                    result = operation();
                }
                catch (Exception ex)
                {
                    error = ex is LiveConnectException ? ex : new LiveConnectException(ex.Message);
                }
                handlers()?.Invoke(this, new LiveOperationCompletedEventArgs(result, error, userState));
            });
        }

        private string AccountRoot
        {
            get
            {
                string root = Path.Combine(StoreFolder, Session.User);
                Directory.CreateDirectory(root);
                return root;
            }
        }

        // A folder path: the account's root ("me/skydrive") or a folder id.
        private string Folder(string path)
        {
            if (path == Root)
            {
                return AccountRoot;
            }
            string folder = path.StartsWith("folder.") ? Full(path.Substring("folder.".Length)) : null;
            if (folder == null || !Directory.Exists(folder))
            {
                throw NotFound(path);
            }
            return folder;
        }

        private string Full(string relative)
        {
            string full = Path.GetFullPath(Path.Combine(AccountRoot, relative));
            return full.StartsWith(AccountRoot) ? full : null;
        }

        private string Relative(string full)
        {
            return Path.GetRelativePath(AccountRoot, full).Replace(Path.DirectorySeparatorChar, '/');
        }

        private static LiveConnectException NotFound(string path)
        {
            return new LiveConnectException("The resource '" + path + "' could not be found.");
        }
    }
}

namespace Microsoft.Live.Controls
{
    public enum BrandingType { Windows, Skydrive, Hotmail, Messenger }

    public enum ButtonTextType { SignIn, Login, Connect }

    public class LiveConnectSessionChangedEventArgs : EventArgs
    {
        internal LiveConnectSessionChangedEventArgs(LiveConnectSessionStatus status, LiveConnectSession session)
        {
            Status = status;
            Session = session;
        }

        public LiveConnectSessionStatus Status { get; private set; }
        public LiveConnectSession Session { get; private set; }
    }

    public class SignInButton : System.Windows.Controls.Control
    {
        private LiveConnectSession session;

        /// <summary>
        /// ClientId, Scopes, Branding and TextType are kept but never read; the real button signs
        /// in through the account service with the client id and scopes, and it draws itself by
        /// branding and text type.
        /// </summary>
        public string ClientId { get; set; }
        public string Scopes { get; set; }
        public BrandingType Branding { get; set; }
        public ButtonTextType TextType { get; set; }

        public event EventHandler<LiveConnectSessionChangedEventArgs> SessionChanged;

        internal void Press()
        {
            session = session == null ? new LiveConnectSession(Environment.GetEnvironmentVariable("LIVE_USER") ?? Environment.UserName) : null;
            SessionChanged?.Invoke(this, new LiveConnectSessionChangedEventArgs(
                session == null ? LiveConnectSessionStatus.NotConnected : LiveConnectSessionStatus.Connected, session));
        }
    }
}
