/*
 * Exchanges data with a USB accessory over an Android Open Accessory file descriptor. Connect
 * picks the first attached accessory the app has permission for and opens it. It stores the
 * ParcelFileDescriptor that IsConnected, every send and every receive use, and Disconnect closes
 * it and clears both fields. Each send or receive wraps that descriptor in a new Java file stream
 * inside a using block. ReceivePacket reads until GalsavoApi finds a start tag and then an end
 * tag, while ReceiveDataAsync and ReceiveData read a requested byte count. Exceptions inside sends
 * and receives are logged and then rethrown.
 */
using Android.App;
using Android.Hardware.Usb;
using Android.OS;
using AlveLia.Core.Models;
using AlveLia.Core.GalsavoProtocol;
using AlveLia.Core.Services;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

// Android AOA1.0(Android Open Accessory API 1.0)による独自プロトコルを使用してスマートデバイスとPC間で通信
// https://developer.android.com/guide/topics/connectivity/usb/accessory
namespace AlveLia.Droid.Services
{
    /// <summary>
    /// Holds at most one open accessory at a time, and a non-null parcelFileDesc is the only
    /// connection state it has.
    /// </summary>
    class UsbService : IUsbService
    {
        // AOAデバイス
        UsbAccessory accessory;

        // スマートデバイス用USBバッファ
        ParcelFileDescriptor parcelFileDesc;

        /// <summary>
        /// USB接続状態
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            // Only the field is tested, not the cable. The value becomes false again only when
            // Disconnect runs, which the observer's detach and power-disconnect handlers call.
            if (parcelFileDesc == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// USB接続
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // A repeated Connect, for example a second permission grant, returns true without
            // opening again.
            if (parcelFileDesc != null)
            {
                LogModel.WriteLog($"USB接続確立済み");
                return true;
            }

            // Grant済みのデタッチされていないマウント済みアクセサリを見つける
            accessory = GetGrantedAccesory();
            if (accessory == null)
            {
                LogModel.WriteLog($"USBケーブルなし");
                return false;
            }

            // AOAデバイスインスタンスを取得
            if (!Open(accessory))
            {
                LogModel.WriteLog($"AOAオープン失敗");
                return false;
            }

            LogModel.WriteLog($"USB接続完了");
            return true;
        }

        /// <summary>
        /// USB切断
        /// </summary>
        public void Disconnect()
        {
            // If closing throws, the exception is rethrown, but Close's finally block has already
            // cleared both fields, so IsConnected reports false afterwards.
            Close();
        }

        /// <summary>
        /// Grant済みのデタッチされていないマウント済みアクセサリを見つける
        /// </summary>
        /// <returns></returns>
        private UsbAccessory GetGrantedAccesory()
        {
            // "usb" is the value of Context.UsbService, the same service the observer looks up.
            UsbManager usbManager = (UsbManager)Application.Context.GetSystemService("usb");
            UsbAccessory[] usbAccessoryList = usbManager.GetAccessoryList();
            if (usbAccessoryList == null)
            {
                LogModel.WriteLog($"USB接続なし");
                return null;
            }

            // Grant済み(パーミッション許可されている)
            UsbAccessory accessory = null;
            try
            {
                // First throws InvalidOperationException when no accessory has permission, and the
                // catch turns that into null. For a list [A without permission, B with], B is
                // chosen.
                accessory = usbAccessoryList.First(x => usbManager.HasPermission(x));
            }
            catch
            {
                LogModel.WriteLog($"USBパーミッションなし");
                return null;
            }

            return accessory;
        }

        /// <summary>
        /// AOAデバイスオープン
        /// </summary>
        /// <param name="accessory"></param>
        /// <returns></returns>
        private bool Open(UsbAccessory accessory)
        {
            this.accessory = accessory;
            UsbManager usbManager = (UsbManager)Application.Context.GetSystemService("usb");
            // OpenAccessory returning null means the accessory could not be opened, and the
            // descriptor field stays null.
            parcelFileDesc = usbManager.OpenAccessory(accessory);

            if (parcelFileDesc == null)
            {
                LogModel.WriteLog($"AOAインターフェースからin/outをオープン失敗");
                return false;
            }

            LogModel.WriteLog($"AOAインターフェースからin/outをオープン成功");
            return true;
        }

        /// <summary>
        /// AOAデバイスクローズ
        /// </summary>
        private void Close()
        {
            if (parcelFileDesc != null)
            {
                LogModel.WriteLog($"AOAインターフェースを閉じる");
                try
                {
                    parcelFileDesc.Close();
                }
                catch (Exception e)
                {
                    LogModel.WriteLog($"AOAクローズエラー：{e}");
                    throw;
                }
                finally
                {
                    // Runs whether or not Close succeeded, so a failed close still leaves the
                    // service disconnected.
                    parcelFileDesc = null;
                    accessory = null;
                }
            }
        }

        /// <summary>
        /// データ送信
        /// </summary>
        /// <param name="xmlPacket">XMLパケット</param>
        /// <returns>True：正常　False：異常発生</returns>
        public async Task<bool> SendPacketAsync(string xmlPacket)
        {
            // When not connected, the method returns false instead of throwing. Write failures
            // surface as exceptions through the awaited task, not as a false result.
            if (IsConnected() == false)
            {
                return false;
            }

            await Task.Run(() =>
            {
                try
                {
                    using (var outputStream = new Java.IO.FileOutputStream(parcelFileDesc.FileDescriptor))
                    {
                        // The count passed is the UTF-8 byte length, not the string length; for
                        // example, "aé" is 2 characters but 3 bytes.
                        outputStream.Write(Encoding.UTF8.GetBytes(xmlPacket), 0, Encoding.UTF8.GetBytes(xmlPacket).Length);
                    }
                }
                catch (Exception e)
                {
                    LogModel.WriteLog(e.ToString());
                    throw;
                }
            });

            return true;
        }

        /// <summary>
        /// データ送信(同期送信)
        /// </summary>
        /// <param name="xmlPacket"></param>
        public void SendPacket(string xmlPacket)
        {
            try
            {
                // There is no IsConnected check here. With no connection, reading FileDescriptor
                // from the null field throws NullReferenceException, which is logged and rethrown.
                using (var outputStream = new Java.IO.FileOutputStream(parcelFileDesc.FileDescriptor))
                   outputStream.Write(Encoding.UTF8.GetBytes(xmlPacket), 0, Encoding.UTF8.GetBytes(xmlPacket).Length);
            }
            catch (Exception e)
            {
                LogModel.WriteLog(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// データ送信
        /// </summary>
        /// <param name="path">biriファイルパス</param>
        /// <returns>True：正常　False：異常発生</returns>
        public async Task<bool> SendDataAsync(string path)
        {
            if (IsConnected() == false)
            {
                return false;
            }

            await Task.Run(() =>
            {
                try
                {
                    using (var outputStream = new Java.IO.FileOutputStream(parcelFileDesc.FileDescriptor))
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        // The whole file is loaded into one array sized by fs.Length and written
                        // in a single Write call.
                        byte[] data = new byte[fs.Length];
                        fs.Read(data, 0, data.Length);
                        outputStream.Write(data, 0, data.Length);
                    }
                }
                catch (Exception e)
                {
                    LogModel.WriteLog(e.ToString());
                    throw;
                }
            });

            return true;
        }

        /// <summary>
        /// データ送信
        /// </summary>
        public async Task<bool> SendDataAsync(byte[] bytes)
        {
            if (IsConnected() == false)
            {
                return false;
            }

            await Task.Run(() =>
            {
                try
                {
                    using (var outputStream = new Java.IO.FileOutputStream(parcelFileDesc.FileDescriptor))
                        outputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    LogModel.WriteLog(e.ToString());
                    throw;
                }
            });

            return true;
        }

        /// <summary>
        /// データ送信(同期送信)
        /// </summary>
        /// <param name="bytes"></param>
        public bool SendData(byte[] bytes)
        {
            // Returns false without touching the stream when not connected, and true once Write
            // returns.
            if (IsConnected() == false)
            {
                return false;
            }

            try
            {
                using (var outputStream = new Java.IO.FileOutputStream(parcelFileDesc.FileDescriptor))
                    outputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                LogModel.WriteLog(e.ToString());
                throw;
            }

            return true;
        }

        /// <summary>
        /// パケット受信(同期受信)
        /// </summary>
        /// <returns></returns>
        public byte[] ReceivePacket()
        {
            // PCのフォルダタブレット転送でAOA受信後、
            // ヘッダー部がない受信が稀に発生するため、送信データ部で呼び出した場合は
            // その部分をスキップさせるため受信開始フラグを取る

            byte[] readBytes = new byte[4096]; // 受信データ
            int readSize = 0; // 受信データサイズ 
            bool isStart = false; // 受信開始フラグ

            try
            {
                using (var outStream = new MemoryStream())
                using (var inputStream = new Java.IO.FileInputStream(parcelFileDesc.FileDescriptor))
                {
                    do
                    {
                        // Reads at most readBytes.Length bytes per call: 4096 at first, and fewer
                        // once the array has been trimmed below.
                        readSize = inputStream.Read(readBytes, 0, readBytes.Length);
                        // A read of zero or fewer bytes ends the receive by throwing
                        // NotImplementedException, which the catch logs and rethrows to the
                        // caller.
                        if (readSize <= 0)
                        {
                            throw new System.NotImplementedException();
                        }

                        // 受信を開始していない場合はまず開始タグ検出を行う
                        if (isStart == false)
                        {
                            // HasStartTag gives the start tag's offset in the buffer, or -1. On
                            // -1, continue jumps to the do-while condition, which checks the bytes
                            // stored so far before the next read.
                            var startByteNum = GalsavoApi.HasStartTag(readBytes);
                            if (startByteNum == -1)
                            {
                                // 開始できないバッファはスキップする
                                continue;
                            }
                            else
                            {
                                // 受信開始フラグを立てる
                                isStart = true;

                                // 開始タグ検出位置より前をスキップするように配列を編集
                                readBytes = readBytes.Skip(startByteNum).Take(readSize - startByteNum).ToArray();
                                // With readSize 4096 and the tag at offset 100, readBytes becomes
                                // a new 3996-byte array and readSize becomes 3996. Later reads in
                                // this call use that shorter array.
                                readSize = readSize - startByteNum;
                            }
                        }

                        // 開始フラグを受けて受信処理
                        outStream.Write(readBytes, 0, readSize);

                    } while (GalsavoApi.HasEndTag(outStream.ToArray()) == false);

                    // The returned array holds everything from the start tag through the whole
                    // last chunk, including any bytes after the end tag in that chunk.
                    return outStream.ToArray();
                }
            }
            catch (Exception e)
            {
                LogModel.WriteLog(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// データ受信(非同期受信)
        /// </summary>
        /// <param name="dataSize"></param>
        /// <returns></returns>
        public async Task<byte[]> ReceiveDataAsync(int dataSize)
        {
            byte[] recvBytes = new byte[dataSize];
            int recvSize = 0;

            try
            {
                using (var inputStream = new Java.IO.FileInputStream(parcelFileDesc.FileDescriptor))
                {
                    int readSize = 0;
                    int remainSize = dataSize;

                    do
                    {
                        // Each read fills the buffer at offset recvSize with at most remainSize
                        // bytes. For dataSize 10000, reads of 4096, 4096 and 1808 complete it.
                        readSize = await inputStream.ReadAsync(recvBytes, recvSize, remainSize).ConfigureAwait(false);
                        // At end of stream, the partly filled buffer is returned. Its unread tail
                        // stays zero and the caller cannot tell how many bytes arrived.
                        if (readSize == -1)
                        {
                            // 送信データでタブレットと接続しているPCのフォルダを表示する自動フォトプリント操作をする際、
                            // ここの処理で失敗することFFImage側の不具合があるため何もしない
                            break;
                        }

                        recvSize += readSize;
                        remainSize -= readSize;

                    } while (recvSize < dataSize);

                    return recvBytes;
                }
            }
            catch (Exception e)
            {
                LogModel.WriteLog(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// データ受信(同期受信)
        /// </summary>
        /// <param name="dataSize">受信サイズ</param>
        /// <returns>受信バイト数</returns>
        public int ReceiveData(int dataSize, out byte[] bytes)
        {
            // bytes always has length dataSize, even when fewer bytes arrive.
            bytes = new byte[dataSize];

            try
            {
                using (var inputStream = new Java.IO.FileInputStream(parcelFileDesc.FileDescriptor))
                {
                    int readSize = 0;
                    int recvSize = 0;
                    int remainSize = dataSize;

                    // For dataSize 0 the loop never runs, and the method returns 0 without
                    // reading.
                    for (recvSize = 0; recvSize < dataSize;)
                    {
                        readSize = inputStream.Read(bytes, recvSize, remainSize);

                        if (readSize == -1)
                        {
                            // 送信データでタブレットと接続しているPCのフォルダを表示する自動フォトプリント操作をする際、
                            // ここの処理で失敗することFFImage側の不具合があるため何もしない
                            break;
                        }

                        recvSize += readSize;
                        remainSize -= readSize;
                    }

                    // The return value is less than dataSize only when a read hit end of stream.
                    // In that case the bytes from that position onward are zero.
                    return recvSize;
                }
            }
            catch (Exception e)
            {
                LogModel.WriteLog(e.ToString());
                throw;
            }
        }
    }
}
