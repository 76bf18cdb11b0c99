/*
 * Holds one printer connection record: its kind, display name, URL, MAC address, password and
 * selection flag. It is marked serializable. The constructor that takes a kind fills in a
 * localized display name for the pairing, manual and edit placeholder kinds.
 */
using System;

namespace FennoTo.Classes
{
    [Serializable()]
    public class Connection
    {
        public enum Kind
        {
            exist = 0, // プリンタ情報リストに表示される接続済みの接続(このIDのみ保存される)
            pairing = 1,   // 自動接続
            manual = 2,    // 手動接続
            edit = 3,      // 「接続プリンタ情報」ダイアログで表示される編集用の情報
        }

        Kind _ConnectionKind;
        string _Name = "";
        string _Url;
        string _MACAddress;
        string _Password;
        bool _Selected;

        //新規接続
        public Connection(Kind kind = Kind.exist)
        {
            _ConnectionKind = kind;

            // An exist connection keeps the empty name until one is assigned.
            switch (kind)
            {
                case Kind.pairing:
                    _Name = Properties.Resources.新規_自動接続;
                    break;
                case Kind.manual:
                    _Name = Properties.Resources.新規_手動接続;
                    break;
                case Kind.edit:
                    _Name = Properties.Resources.接続設定を開く;
                    break;
            }
        }

        /// <summary>
        /// A call to new Connection() with no arguments resolves to this overload rather than the
        /// defaulted one. The kind therefore stays at its default value, exist, and Name stays "".
        /// </summary>
        public Connection()
        { }

        //Property
        public Kind ConnectionKind
        {
            get { return _ConnectionKind; }
            set { _ConnectionKind = value; }
        }

        public bool Selected
        {
            get { return _Selected; }
            set { _Selected = value; }
        }

        /// <summary>
        /// These flags are derived from ConnectionKind, so they are left out of XML serialization
        /// and only the kind itself is stored.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsExist
        {
            get { return _ConnectionKind == Kind.exist; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsPairing
        {
            get { return _ConnectionKind == Kind.pairing; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsManual
        {
            get { return _ConnectionKind == Kind.manual; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsEdit
        {
            get { return _ConnectionKind == Kind.edit; }
        }

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public String Url
        {
            get { return _Url; }
            set { _Url = value; }
        }

        public String MACAddress
        {
            get { return _MACAddress; }
            set { _MACAddress = value; }
        }

        public String Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
    }
}
