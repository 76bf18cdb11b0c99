/*
 * Keeps licensing and update settings in the registry. The user name, registration number and
 * previous ID are written twice: as hex-encoded UTF-8 copies under up to three GUID-named subkeys
 * of a key in Registry.CurrentUser, and as plain values under a key in Registry.Users. The NewKey
 * helpers open or create the two root keys. PerMachine maps a value name and GUID to a subkey path
 * and encodes and decodes the values. Its getters compare both stores and write the chosen value
 * back when they differ. The URL, version and last-check settings live only in the Registry.Users
 * key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using JalsaLia;
using System.Security;

namespace FennoTo.License
{
    /// <summary>
    /// このクラスはアプリケーション設定をレジストリに対して読み書きします。
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Each method returns a key the caller must dispose. The result is null when the subkey is
        /// absent, because OpenSubKey returns null then, and also when the lambda stops before
        /// assigning, so every caller tests for null.
        /// </summary>
        class NewKey
        {
            const string kPerMachineClassKey32 = @"Software\Microsoft\Installer\Features";
            /// <summary>
            /// Both constants hold the same path, so the pointer-size test below selects the same
            /// subkey in 32-bit and 64-bit processes.
            /// </summary>
            const string kPerMachineClassKey64 = @"Software\Microsoft\Installer\Features";
            const string kAllUserKey = @".DEFAULT\Software\MelvoFen\BrabeLia";
            internal static RegistryKey ClassKeyForWrite()
            {
                RegistryKey retkey = null;
                Common.IgnoreError(() =>
                {
                    string kPerMachineClassKey = IntPtr.Size == 4 ? kPerMachineClassKey32 : kPerMachineClassKey64;
                    // CreateSubKey opens the subkey for writing and creates any missing levels
                    // under Registry.CurrentUser.
                    retkey = Registry.CurrentUser.CreateSubKey(kPerMachineClassKey);
                });
                return retkey;
            }
            internal static RegistryKey ClassKey()
            {
                RegistryKey retkey = null;
                Common.IgnoreError(() =>
                {
                    string kPerMachineClassKey = IntPtr.Size == 4 ? kPerMachineClassKey32 : kPerMachineClassKey64;
                    // Opened read-only; writes go through ClassKeyForWrite.
                    retkey = Registry.CurrentUser.OpenSubKey(kPerMachineClassKey, false);
                });
                return retkey;
            }
            static public RegistryKey AllUserKeyForWrite()
            {
                RegistryKey retkey = null;
                Common.IgnoreError(() =>
                {
                    string s = kAllUserKey;
                    retkey = Registry.Users.CreateSubKey(s);
                });
                return retkey;
            }
            static public RegistryKey AllUserKey()
            {
                RegistryKey retkey = null;
                Common.IgnoreError(() =>
                {
                    string s = kAllUserKey;
                    retkey = Registry.Users.OpenSubKey(s, false);
                });
                return retkey;
            }

        }

        public class PerMachine
        {

            /// <summary>
            /// Filled once by GuidList and shared by every read and write of the forest copies.
            /// </summary>
            static List<Guid> sGuidList = null;
            /// <summary>
            /// Maps value names to subkey leaf names; it is filled on the first MakeForestKeyName
            /// call.
            /// </summary>
            static Dictionary<string, string> sKeyMap = new Dictionary<string, string>();

            /// <summary>
            /// 値名
            /// </summary>
            protected class ValueName
            {
                /// <summary>
                /// These strings are also the value names under the Registry.Users key, so renaming
                /// one strands values already stored there.
                /// </summary>
                public const string UserName = "UserName";
                public const string RegistrationNo = "RegistrationNo";
                public const string PurchaseURL = "PurchaseURL";
                public const string RegisterURL = "RegisterURL";
                public const string ProductURL = "ProductURL";
                public const string UpdateURL = "UpdateURL";
                public const string PrevID = "PrevID";
                public const string LastFoundUpdate = "LastFoundUpdate";
                public const string LastUpdateCheck = "LastUpdateCheck";
            }

            // GUIDのリストから値名を作成し、入れ込んだサブキー名を返す
            static string MakeForestKeyName(System.Guid inGuid, string inName)
            {
                // Only UserName, RegistrationNo and PrevID are mapped, so any other name makes the
                // indexer below throw KeyNotFoundException.
                if (sKeyMap.Count == 0)
                {
                    sKeyMap.Add(ValueName.UserName, "1248BE13C0364D84A172554E509C7852");
                    sKeyMap.Add(ValueName.RegistrationNo, "29C8FAFBA00A4FBEACAEC7824A44DC8B");
                    sKeyMap.Add(ValueName.PrevID, "5EC45724F7AF4D4A82F29CAC7C668772");
                }

                // The path is the GUID as 32 hex digits without hyphens, then the fixed middle
                // segment, then the mapped leaf. It must stay exactly as written, because stored
                // copies are found only by this text.
                return inGuid.ToString("N") + "\\Paramaters\\" + sKeyMap[inName];
            }

            // 取得情報を変換
            static string EncodeForestValue(string inValue)
            {
                // Each UTF-8 byte becomes two uppercase hex digits, so "AB" (bytes 0x41, 0x42)
                // becomes "4142", and the output is always twice the byte count long.
                byte[] sBytes = Encoding.UTF8.GetBytes(inValue);
                string s = string.Join("", Array.ConvertAll<byte, string>(sBytes, (X) => { return X.ToString("X2"); }));
                return s;
            }

            // 取得情報を変換
            static string DecodeForestValue(string inValue)
            {
                // Reverses EncodeForestValue pair by pair. retS is assigned only after every pair
                // parses, so non-hex or odd-length input never yields a partial string.
                string retS = "";
                Common.IgnoreError(() =>
                {
                    byte[] bytes = new byte[inValue.Length / 2];
                    for (int i = 0; i < inValue.Length; i+=2){
                        bytes[i/2] = byte.Parse(inValue.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
                    }
                    retS = Encoding.UTF8.GetString(bytes);
                });
                return retS;
            }

            // GUIDのリストから値名を作成し、有効なサブキー名のリストを得る
            static List<string> GetForestKeyNameList(string inName)
            {
                // Lists only subkeys that already exist, in GuidList order, trying each GUID in
                // its own IgnoreError call.
                List<string> retList = new List<string>();
                using (RegistryKey ckey = NewKey.ClassKey())
                {
                    if (ckey != null)
                    {
                        List<Guid> guidList = GuidList();

                        foreach (Guid guid in guidList)
                        {
                            Common.IgnoreError(() =>
                            {
                                string s = MakeForestKeyName(guid, inName);
                                using (RegistryKey k = ckey.OpenSubKey(s))
                                {
                                    if (k != null)
                                    {
                                        retList.Add(s);
                                    }
                                }
                            });
                        }
                    }
                }
                return retList;
            }

            static object GetStringFromForest(string inName)
            {
                object retObj = null;
                List<string> nameList = GetForestKeyNameList(inName);
                using (RegistryKey ckey = NewKey.ClassKey())
                {
                    if (ckey != null)
                    {
                        // Every existing copy is read and each one overwrites retObj, so when
                        // copies disagree, the one whose GUID comes latest in GuidList wins.
                        foreach (string s in nameList)
                        {
                            using (RegistryKey k = ckey.OpenSubKey(s))
                            {
                                if (k != null)
                                {
                                    // A copy without the "name" value gives the empty default,
                                    // which decodes to an empty string. retObj stays null only
                                    // when no copy exists, and then the method returns null.
                                    object objkVal = k.GetValue("name", "");
                                    object objkTime = k.GetValue("type", 0);
                                    retObj = objkVal;
                                }
                            }
                        }
                    }
                }
                if (retObj != null)
                {
                    retObj = DecodeForestValue(retObj.ToString());
                }
                return retObj;
            }

            static void SetStringToForest(string inName, object inValue)
            {
                List<string> nameList = GetForestKeyNameList(inName);
                List<Guid> guidList = GuidList();
                Random rnd = new Random();

                // Tops the list up to three copies, or fewer if fewer GUIDs exist, picking random
                // GUIDs and skipping duplicates. Existing copies beyond three are kept, and all of
                // them are rewritten below.
                int nameListCount = System.Math.Min(3, guidList.Count);
                while (nameList.Count < nameListCount)
                {
                    int r = rnd.Next(guidList.Count);
                    string s = MakeForestKeyName(guidList[r], inName);
                    if (!nameList.Contains(s))
                    {
                        nameList.Add(s);
                    }
                }

                // 取得情報を変換
                string value = EncodeForestValue(inValue.ToString());

                using (RegistryKey ckey = NewKey.ClassKeyForWrite())
                {
                    if (ckey != null)
                    {
                        foreach (string s in nameList)
                        {
                            using (RegistryKey k = ckey.CreateSubKey(s))
                            {
                                if (k != null)
                                {
                                    k.SetValue("name", value);
                                    k.SetValue("type", System.DateTime.Now.ToFileTime());
                                }
                            }
                        }
                    }
                }

            }

            /// <summary>
            /// ユーザー名
            /// </summary>
            public static string UserName
            {
                get
                {
                    string valName = ValueName.UserName;

                    string vFor = (GetStringFromForest(valName) ?? "").ToString();
                    string vAll = "";
                    using (RegistryKey ck = NewKey.AllUserKey())
                    {
                        if (ck != null)
                        {
                            vAll= Common.ReadStringDef(ck, valName, vAll);
                        }
                    }
                    // A non-empty forest copy is preferred over the Registry.Users value. For
                    // example, an empty forest copy and a stored "X" give "X".
                    string v = !string.IsNullOrEmpty(vFor) ? vFor : vAll;
                    if (vFor != vAll)
                    {
                        // Assigning through the setter writes the chosen value into both stores,
                        // so a read can write. When both sources are equal, including both empty,
                        // nothing is written.
                        UserName = v;
                    }
                    return v;
                }
                set
                {
                    // The forest copies are written first, then the plain value; a null value
                    // throws on ToString.
                    SetStringToForest(ValueName.UserName, value);
                    using (RegistryKey ck = NewKey.AllUserKeyForWrite())
                    {
                        if (ck != null)
                        {
                            ck.SetValue(ValueName.UserName, value.ToString());
                        }
                    }
                }
            }
            /// <summary>
            /// 登録No
            /// </summary>
            public static string RegistrationNo
            {
                get 
                {
                    string valName = ValueName.RegistrationNo;

                    string vFor = (GetStringFromForest(valName) ?? "").ToString();
                    string vAll = "";
                    using (RegistryKey ck = NewKey.AllUserKey())
                    {
                        if (ck != null)
                        {
                            vAll = Common.ReadStringDef(ck, valName, vAll);
                        }
                    }
                    string v = !string.IsNullOrEmpty(vFor) ? vFor : vAll;
                    if (vFor != vAll)
                    {
                        // Same reconciliation as UserName: a non-empty forest copy overrides a
                        // different Registry.Users value on every read.
                        RegistrationNo = v;
                    }
                    return v;
                }
                set 
                {
                    SetStringToForest(ValueName.RegistrationNo, value);
                    using (RegistryKey ck = NewKey.AllUserKeyForWrite())
                    {
                        if (ck != null)
                        {
                            ck.SetValue(ValueName.RegistrationNo, value.ToString());
                        }
                    }
                }
            }

            /// <summary>
            /// Previous ID
            /// </summary>
            public static string PrevID
            {
                get
                {
                    string valName = ValueName.PrevID;

                    string vFor = (GetStringFromForest(valName) ?? "").ToString();
                    string vAll = "";
                    using (RegistryKey ck = NewKey.AllUserKey())
                    {
                        if (ck != null)
                        {
                            vAll = Common.ReadStringDef(ck, valName, vAll);
                        }
                    }
                    string v = !string.IsNullOrEmpty(vFor) ? vFor : vAll;
                    if (vFor != vAll)
                    {
                        long vForL = 0;
                        long vAllL = 0;

                        // When both values parse as longs, the smaller wins: forest "200" against
                        // "150" yields "150", which is then written to both stores. Otherwise the
                        // non-empty forest copy is preferred.
                        if (long.TryParse(vFor, out vForL) && long.TryParse(vAll, out vAllL))
                        {
                            v = vForL < vAllL ? vFor : vAll;
                        }
                        PrevID = v;
                    }
                    return v;
                }
                set
                {
                    SetStringToForest(ValueName.PrevID, value);
                    using (RegistryKey ck = NewKey.AllUserKeyForWrite())
                    {
                        if (ck != null)
                        {
                            ck.SetValue(ValueName.PrevID, value.ToString());
                        }
                    }
                }
            }

            /// <summary>
            /// ユーザー登録URL
            /// </summary>
            public static string RegisterURL
            {
                get
                {
                    // This setting and the ones below live only in the Registry.Users key. The
                    // string settings read as an empty string when the key or value is missing.
                    string v = "";
                    using (RegistryKey ck = NewKey.AllUserKey())
                    {
                        if (ck != null)
                        {
                            v = Common.ReadStringDef(ck, ValueName.RegisterURL, v);
                        }
                    }
                    return v;
                }
                set
                {
                    using (RegistryKey ck = NewKey.AllUserKeyForWrite())
                    {
                        if (ck != null)
                        {
                            ck.SetValue(ValueName.RegisterURL, value.ToString());
                        }
                    }
                }
            }
            /// <summary>
            /// 購入URL
            /// </summary>
            public static string PurchaseURL
            {
                get
                {
                    string v = "";
                    using (RegistryKey ck = NewKey.AllUserKey())
                    {
                        if (ck != null)
                        {
                            v = Common.ReadStringDef(ck, ValueName.PurchaseURL, v);
                        }
                    }
                    return v;
                }
                set
                {
                    using (RegistryKey ck = NewKey.AllUserKeyForWrite())
                    {
                        if (ck != null)
                        {
                            ck.SetValue(ValueName.PurchaseURL, value.ToString());
                        }
                    }
                }
            }
            /// <summary>
            /// 製品URL
            /// </summary>
            public static string ProductURL
            {
                get
                {
                    string v = "";
                    using (RegistryKey ck = NewKey.AllUserKey())
                    {
                        if (ck != null)
                        {
                            v = Common.ReadStringDef(ck, ValueName.ProductURL, v);
                        }
                    }
                    return v;
                }
                set
                {
                    using (RegistryKey ck = NewKey.AllUserKeyForWrite())
                    {
                        if (ck != null)
                        {
                            ck.SetValue(ValueName.ProductURL, value.ToString());
                        }
                    }
                }
            }
            /// <summary>
            /// 更新チェックURL
            /// </summary>
            public static string UpdateURL
            {
                get
                {
                    string v = "";
                    using (RegistryKey ck = NewKey.AllUserKey())
                    {
                        if (ck != null)
                        {
                            v = Common.ReadStringDef(ck, ValueName.UpdateURL, v);
                        }
                    }
                    return v;
                }
                set
                {
                    using (RegistryKey ck = NewKey.AllUserKeyForWrite())
                    {
                        if (ck != null)
                        {
                            ck.SetValue(ValueName.UpdateURL, value.ToString());
                        }
                    }
                }
            }
            /// <summary>
            /// 最終チェックでヒットした最終バージョン
            /// </summary>
            public static string LastFoundUpdate
            {
                get
                {
                    string v = "";
                    using (RegistryKey ck = NewKey.AllUserKey())
                    {
                        if (ck != null)
                        {
                            v = Common.ReadStringDef(ck, ValueName.LastFoundUpdate, v);
                        }
                    }
                    return v;
                }
                set
                {
                    using (RegistryKey ck = NewKey.AllUserKeyForWrite())
                    {
                        if (ck != null)
                        {
                            ck.SetValue(ValueName.LastFoundUpdate, value.ToString());
                        }
                    }
                }
            }
            /// <summary>
            /// 最終アプリ起動または最終更新チェック日時
            /// </summary>
            public static DateTime LastUpdateCheck
            {
                get
                {
                    // DateTime.MinValue stands for no recorded check, which makes an unforced
                    // UpdateCheck run at once.
                    DateTime retT = DateTime.MinValue;
                    using (RegistryKey ck = NewKey.AllUserKey())
                    {
                        if (ck != null)
                        {
                            retT = Common.ReadDateTimeDef(ck, ValueName.LastUpdateCheck, DateTime.MinValue);
                        }
                    }
                    return retT;
                }
                set
                {
                    using (RegistryKey ck = NewKey.AllUserKeyForWrite())
                    {
                        if (ck != null)
                        {
                            ck.SetValue(ValueName.LastUpdateCheck, value);
                        }
                    }
                }
            }


            // GUIDのリストを生成・取得する
            static List<Guid> GuidList()
            {
                // Built once and never changed. The order decides which copy GetStringFromForest
                // returns, and changing the GUIDs would leave existing copies unreachable.
                if (sGuidList == null)
                {
                    sGuidList = new List<Guid>(new System.Guid[]
                    {
                    new System.Guid("4632d0e5-cd1f-41be-82d8-7aaeba4bdc34"),
                    new System.Guid("5ce91921-add5-418e-8975-e5e95427ea76"),
                    new System.Guid("0e80a02c-cef0-437a-9ce8-e4454354dab8"),
                    new System.Guid("b4434894-1c5b-49fe-8483-1b6df89ea7b2"),
                    new System.Guid("cd18e2c4-4b2a-4702-9325-9be54fb93950"),
                    new System.Guid("6404a759-3cbc-4e1d-a8c7-4eb2a2c8ea42"),
                    new System.Guid("90380d80-b81a-4832-99aa-55607f1b7c4c")
                    });
                }
                return sGuidList;
            }
        }
    }

}
