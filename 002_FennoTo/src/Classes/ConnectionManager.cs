/*
 * Keeps the app-wide list of server connections, saves it as XML in the local user data folder,
 * and drives connecting to a chosen entry. The singleton is built on first use: it loads the saved
 * list, then selects the connection that matches the stored URL and password, or adds one. It also
 * puts the edit and add-new entries in place. StartConnection either pairs a new device through a
 * UDP broadcast or polls an existing URL on a worker thread, and it reports back on the owner
 * window's dispatcher. A shared abort flag lets AbortConnection stop a poll in progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Windows;
using System.Threading;
using System.Net;
using System.Windows.Controls;

namespace FennoTo.Classes
{
    public class ConnectionManager : INotifyPropertyChanged
    {
        private const string fileName = "connection.xml";
        private static ConnectionManager _Instance;
        private bool _Available;
        /// <summary>
        /// Set by AbortConnection and by a successful ping, and cleared by each StartConnection;
        /// the pinger loop checks it before each attempt and after each pause.
        /// </summary>
        private bool _AboatConnection;

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String name)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private ConnectionManager() { }
        public static ConnectionManager Connection
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = Load();

                    //前回使用したコネクション（保存済みの同じ接続があればそれを選ぶ）
                    Connection item = _Instance.Connections.FirstOrDefault(x => x.IsExist && x.Url == AppInfoManager.Params.CaltaLiaURL && x.Password == AppInfoManager.Params.CaltaLiaPassword);
                    // When no saved existing-kind entry has the current URL and password, a new
                    // one named after the URL goes to the top of the list, so the last used
                    // settings are always there to select.
                    if (item == null)
                    {
                        item = new Connection(FennoTo.Classes.Connection.Kind.exist);
                        item.Url = AppInfoManager.Params.CaltaLiaURL;
                        item.Password = AppInfoManager.Params.CaltaLiaPassword;
                        item.Name = AppInfoManager.Params.CaltaLiaURL;
                        _Instance.Connections.Insert(0, item);
                    }
                    // Selection lives in each item's Selected flag, so this also clears the flag
                    // on every other entry.
                    _Instance.CurrentConnection = item;

                    //設定画面（編集項目）
                    if (!_Instance.Connections.Where(x => x.IsEdit).Any())
                        _Instance.Connections.Add(new Connection(FennoTo.Classes.Connection.Kind.edit));
                    else
                        _Instance.Connections.Where(x => x.IsEdit).FirstOrDefault().Name = Properties.Resources.接続設定を開く;

                    // AddNewActions is XmlIgnore'd, so these entries are rebuilt on every load
                    // rather than read from the file.
                    _Instance.AddNewActions.Add(new Connection(FennoTo.Classes.Connection.Kind.pairing));
                    _Instance.AddNewActions.Add(new Connection(FennoTo.Classes.Connection.Kind.manual));

                    // Walks backwards so that removing an item does not shift the indices still to
                    // visit; pairing and manual entries belong only in AddNewActions, not in the
                    // saved list.
                    for (int i = _Instance.Connections.Count - 1; i >= 0; i--)
                    {
                        Connection c = _Instance.Connections[i];
                        if (c.IsPairing || c.IsManual)
                            _Instance.Connections.Remove(c);
                    }
                }
                return _Instance;
            }
        }

        private ObservableCollection<Connection> _Connections = new ObservableCollection<Connection>();
        public ObservableCollection<Connection> Connections
        {
            get { return _Connections; }
            set
            {
                _Connections = value;
            }
        }

        private List<Connection> _AddNewActions = new List<Connection>();
        [XmlIgnore()]
        public List<Connection> AddNewActions
        {
            get { return _AddNewActions; }
            set
            {
                _AddNewActions = value;
            }
        }

        /// <summary>
        /// This property is read-only, so XmlSerializer skips it; the Available setter raises its
        /// change event because the value is derived from Available.
        /// </summary>
        public Visibility VisibilityByAvailabble
        {
            get 
            {
                if (!Available)
                    return Visibility.Hidden;
                return Visibility.Visible;
            }
        }

        [XmlIgnore()]
        public bool Available
        {
            get { return _Available; }
            set
            {
                _Available = value;
                OnPropertyChanged("Available");
                OnPropertyChanged("VisibilityByAvailabble");
            }
        }

        [XmlIgnore()]
        public Connection CurrentConnection
        {
            get
            {
                // Returns null when nothing is selected, or when the item passed to the setter was
                // never in Connections.
                return Connections.Where(x => x.Selected).FirstOrDefault();
            }
            set
            {
                // Every flag is cleared before the new one is set, which leaves only value
                // selected.
                _Connections.ToList().ForEach(x => x.Selected = false);
                if (value != null)
                    value.Selected = true;
            }
        }
        private static String XmlFilePath
        {
            get
            {
                return Path.Combine(App.LocalUserAppDataPath, fileName);
            }
        }

        private string _DefaultPassword = "";
        /// <summary>
        /// A read-once value: the getter returns the stored text and empties it, so a second read
        /// gets an empty string. Save reads it through serialization as well, and that read clears
        /// it too.
        /// </summary>
        public String DefaultPassword
        {
            get
            {
                String s = _DefaultPassword;
                _DefaultPassword = "";
                return s;
            }
            set
            {
                _DefaultPassword = value;
            }
        }

        /// <summary>
        /// A ping request that is already running is not interrupted, so the pinger notices the
        /// flag only after that request ends or times out and the 500 ms pause passes.
        /// </summary>
        public void AbortConnection()
        {
            Broadcaster.AbortBroadcast();
            _AboatConnection = true;
        }
        public bool StartConnection(Connection connection, Window owner, Action<Connection> callback, Action<Connection> connectionFailedCallback, Action<Connection> pairingFailedCallback)
        {
            // A connection that is neither of the pairing kind nor of the existing kind leaves
            // Available false and runs no callback, yet the method still returns true.
            Available = false;
            _AboatConnection = false;
            if (connection.IsPairing)
            {
                if (connection.Password != "")
                {
                    Connection candidate = new Connection();
                    candidate.Password = connection.Password;
                    Broadcaster.SendUDP(candidate.Password, (url) =>
                    {
                        // All list changes and the naming dialog run through the owner's
                        // dispatcher; a null URL means pairing failed.
                        owner.Dispatcher.Invoke(new Action(() =>
                        {
                            if (url == null)
                            {
                                pairingFailedCallback(candidate);
                                return;
                            }

                            ConnectionManager.Connection.AddNew(candidate);
                            candidate.Url = url;

                            DlgConnectionName dlgConnectionName = new DlgConnectionName();
                            dlgConnectionName.Owner = owner;
                            dlgConnectionName.ShowDialog();
                            // A cancelled naming dialog falls back to the resource prefix plus the
                            // current tick count, which keeps the names of repeated cancels
                            // distinct.
                            if (dlgConnectionName.DialogResult == true)
                                candidate.Name = dlgConnectionName.TxtConnectionName.Text;
                            else
                                candidate.Name = String.Format("{0}{1}", Properties.Resources.接続デバイス, DateTime.Now.Ticks);
                            Available = true;

                            callback(candidate);

                        }));
                    });
                }
                else
                    callback(null);
            }
            else if (connection.IsExist)
            {
                SendPinger(owner, connection, callback, connectionFailedCallback);
            }
            return true;
        }

        private void SendPinger(Window owner, Connection connection, Action<Connection> callback, Action<Connection> connectionFailedCallback)
        {
            Thread th = new Thread(new ThreadStart(delegate
            {
                int timeOut = Properties.Settings.Default.ConnectionTimeOut;
                DateTime dtStart = DateTime.Now;
                TimeSpan elapsed;
                do
                {
                    if (_AboatConnection)
                    {
                        owner.Dispatcher.Invoke(new Action(() => { connectionFailedCallback(null); }));
                        return;
                    }
                    try
                    {
                        Uri pingerUri = new Uri(String.Format("{0}/?action=pinger&password={1}", connection.Url, Uri.EscapeDataString(connection.Password)));
                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(pingerUri);
                        // Each request may use a tenth of the total budget. With ConnectionTimeOut
                        // at 10000 ms, each request times out after 1000 ms, so if every request
                        // times out, about seven attempts fit, counting the 500 ms pauses.
                        req.Timeout = timeOut / 10;
                        using (WebResponse res = req.GetResponse())
                        using (Stream resSt = res.GetResponseStream())
                        using (StreamReader sr = new StreamReader(resSt))
                        {
                            // Only a body of exactly OK counts as success; any other body, HTTP
                            // error or network exception falls through to the pause and another
                            // try.
                            if (sr.ReadToEnd() == "OK")
                            {
                                Available = true;
                                owner.Dispatcher.Invoke(new Action(() =>
                                {
                                    // Raising the flag after success makes any other pinger loop
                                    // still running report connectionFailedCallback(null) and
                                    // stop.
                                    _AboatConnection = true;
                                    callback(connection);
                                }));
                                return;
                            }
                        }
                    }
                    catch
                    {
                    }

                    Thread.Sleep(500);
                    elapsed = DateTime.Now - dtStart;
                    // A null argument to the failure callback marks an abort, while passing the
                    // connection itself (below) marks a timeout.
                    if (_AboatConnection)
                    {
                        owner.Dispatcher.Invoke(new Action(() => { connectionFailedCallback(null); }));
                        return;
                    }
                } while (elapsed.TotalMilliseconds <= timeOut);
                owner.Dispatcher.Invoke(new Action(() => { connectionFailedCallback(connection); }));
            }));
            th.Start();
        }

        public void AddNew(Connection targetConnection)
        {
            // Inserts before the current last entry, so an item appended at the end, such as the
            // edit entry the getter adds, stays last. On an empty list the index is -1 and Insert
            // throws.
            _Connections.Insert(_Connections.Count - 1, targetConnection);
            OnPropertyChanged("Connections");
        }
        public void RemoveConnection(Connection targetConnection)
        {
            if (_Connections.IndexOf(targetConnection) >= 0 && _Connections.Contains(targetConnection))
            {
                _Connections.Remove(targetConnection);
                OnPropertyChanged("Connections");
            }    
        }

        /// <summary>
        /// connection.xml から接続一覧を読み込む。無い・読めない場合は空の一覧。
        /// </summary>
        private static ConnectionManager Load()
        {
            try
            {
                // Available and AddNewActions are XmlIgnore'd, so they start at their defaults
                // after loading.
                using (FileStream fs = new FileStream(XmlFilePath, FileMode.Open))
                {
                    return (ConnectionManager)new XmlSerializer(typeof(ConnectionManager)).Deserialize(fs);
                }
            }
            catch
            {
                return new ConnectionManager();
            }
        }

        public void Save()
        {
            // The folder is created first because FileMode.Create does not make missing
            // directories; the file itself is truncated and rewritten on every save.
            Directory.CreateDirectory(App.LocalUserAppDataPath);
            using (FileStream fs = new FileStream(XmlFilePath, FileMode.Create))
            {
                new XmlSerializer(typeof(ConnectionManager)).Serialize(fs, this);
            }
        }
    }
}
