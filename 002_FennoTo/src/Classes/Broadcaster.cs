/*
 * Searches the local subnets over UDP for a peer that answers with a URL. SendUDP opens a
 * broadcast socket on the configured port and keeps it in _Udp. It then starts a worker thread
 * that cycles through the rows from GetSubnetBroadcastAddress, broadcasting the password with this
 * host's address and waiting for replies. A reply containing "http" is acknowledged with "OK" and
 * passed to the callback. Otherwise the callback gets null once the loop stops on timeout, on
 * AbortBroadcast, or when a newer SendUDP replaces _Udp.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Windows;

namespace FennoTo.Classes
{
    /// <summary>
    /// UDP 通信
    /// </summary>
    public class Broadcaster
    {
        /// <summary>
        /// Cleared at the start of every SendUDP and set by AbortBroadcast; the worker polls it
        /// before each send and in its loop condition.
        /// </summary>
        static bool _AbortBroadcast;

        // 実行中のブロードキャストのソケット（中止で閉じ、ポートを空ける）
        static UdpClient _Udp;

        /// <summary>
        /// Returns at once, and the result reaches the callback on the worker thread. Because the
        /// constructor binds the configured port, opening a second broadcast while an earlier
        /// socket still holds that port fails.
        /// </summary>
        public static void SendUDP(string password, Action<string> callback)
        {
            int UdpPort = Properties.Settings.Default.UdpPort;
            int timeOut = Properties.Settings.Default.ConnectionTimeOut;

            UdpClient udp = new UdpClient(UdpPort);
            udp.EnableBroadcast = true;
            // With one-second timeouts, a Receive that gets no reply throws into the empty catch
            // below, so the loop sleeps and moves on to the next address instead of blocking.
            udp.Client.SendTimeout = 1000;
            udp.Client.ReceiveTimeout = 1000;
            _Udp = udp;

            //送信データを作成
            Encoding enc = Encoding.UTF8;

            IPEndPoint ep = null;

            // The loop compares elapsed milliseconds from this moment against ConnectionTimeOut,
            // so the setting is read as milliseconds.
            DateTime st = DateTime.Now;
            _AbortBroadcast = false;
            Thread thread = new Thread(() =>
            {
                int idx = 0;
                bool finished = false;
                var subnet = GetSubnetBroadcastAddress();

                Byte[] data;

                //送受信処理
                do
                {
                    // 中止後に新しいブロードキャストが始まっていれば、こちらは中止されている
                    if (_AbortBroadcast || _Udp != udp)
                    {
                        //ブロードキャスト中止
                        callback.Invoke(null);
                        finished = true;
                        break;
                    }

                    // The array has one row per adapter configuration but only the qualifying rows
                    // are filled. With five configurations and two usable ones, rows 0 and 1 are
                    // set and row 2 is null, so idx wraps back to 0 there.
                    if (subnet.GetLength(0) <= idx || subnet[idx, 0] == null)
                        idx = 0;

                    try
                    {
                        //タイムアウト時間内はブロードキャストし続ける
                        //送信方法

                        data = enc.GetBytes(password + "|" + subnet[idx, 2]);
                        // The payload is the password, a "|" and this host's own IPv4 address
                        // (column 2), sent to that row's broadcast address (column 0).
                        udp.Send(data, data.Length, subnet[idx, 0], UdpPort);

                        idx++;

                        //受信方法
                        bool result = false;
                        // Reads up to ten datagrams per round and ignores any whose text lacks
                        // "http", before falling back to the next broadcast.
                        for (int i = 0; i < 10; i++)
                        {
                            data = udp.Receive(ref ep);
                            string recvText = enc.GetString(data);

                            if (recvText.Contains("http"))
                            {
                                data = enc.GetBytes("OK");
                                // The acknowledgement goes back to the replying address on the
                                // same configured port, before the callback sees the reply text.
                                udp.Send(data, data.Length, ep.Address.ToString(), UdpPort);

                                callback.Invoke(recvText);
                                result = true;
                                break;
                            }
                        }
                        if (result)
                        {
                            finished = true;
                            break;
                        }
                    }
                    catch { }
                    Thread.Sleep(500);
                } while (_AbortBroadcast == false && (DateTime.Now - st).TotalMilliseconds <= timeOut);
                // Reached when the loop condition ends the loop through timeout or the abort flag.
                // The abort check at the top of the loop already reported null and set finished.
                if (!finished)
                    callback.Invoke(null);
                udp.Close();
            });

            thread.Start();
        }

        /// <summary>
        /// SendUDP によるブロードキャストを中止する。
        /// </summary>
        public static void AbortBroadcast()
        {
            _AbortBroadcast = true;
            if (_Udp != null)
            {
                _Udp.Close();
            }
        }

        /// <summary>
        /// サブネットのブロードキャストアドレスを取得する
        /// </summary>
        /// <returns>ブロードキャストアドレスとMACアドレスの配列</returns>
        public static String[,] GetSubnetBroadcastAddress()
        {
            //ネットワークアドプタ情報から物理NIC（有線、無線取得用）
            ArrayList ada_indexs = new ArrayList();
            ArrayList ada_names = new ArrayList();
            System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_NetworkAdapter");
            System.Management.ManagementObjectCollection moc = mc.GetInstances();
            foreach (System.Management.ManagementObject mo in moc)
            {
                // ネットワークアドプタ情報からネットワークアドプタ設定に接続するキー（Index）を取得
                ada_indexs.Add(mo["Index"]);
                // ネットワークアドプタ名を取得（ログ用）
                ada_names.Add(mo["Name"]);
            }
            moc.Dispose();
            mc.Dispose();
            //ネットワークアドプタ設定情報取得
            mc = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
            moc = mc.GetInstances();
            // 組みアドレス，サブネットマスク格納用の配列作成
            string[,] retArray = new string[moc.Count, 3];
            //ネットワークアドプタ設定情報取得n回繰り返す
            int Pos = 0;
            foreach (System.Management.ManagementObject mo in moc)
            {
                string[] IpAddress = (string[])mo["IPAddress"];
                string[] SubnetMask = (string[])mo["IPSubnet"];
                string MacAddress = (string)mo["MACAddress"];
                // Keeps only configurations that have an IP address, belong to an adapter listed
                // by Win32_NetworkAdapter, and have a non-empty first subnet mask. Only the first
                // address and mask of each are used.
                if (IpAddress != null && ada_indexs.Contains(mo["Index"]) && SubnetMask[0] != String.Empty)
                {
                    byte[] ip = IPAddress.Parse(IpAddress[0]).GetAddressBytes();
                    byte[] subnet = IPAddress.Parse(SubnetMask[0]).GetAddressBytes();

                    //IPアドレス
                    uint ipAdd = (uint)(ip[3] << 24 | (ip[2] << 16 | (ip[1] << 8 | (ip[0]))));
                    //サブネットマスク
                    uint subnetAdd = (uint)((subnet[3] << 24) | (subnet[2] << 16) | (subnet[1] << 8) | (subnet[0]));
                    //ブロードキャストアドレスを構成
                    ipAdd = (ipAdd & subnetAdd) | (~subnetAdd);
                    IPAddress broadCast = new IPAddress(ipAdd);

                    retArray[Pos, 0] = broadCast.ToString();
                    retArray[Pos, 1] = MacAddress;
                    retArray[Pos, 2] = new IPAddress(ip).ToString();
                    Pos += 1;
                }
            }
            moc.Dispose();
            mc.Dispose();
            return retArray;
        }
    }
}
