/*
 * Exchanges data with the printer over the USB accessory link: connecting and checking the link,
 * sending XML packets or raw bytes, and receiving packets or a given number of bytes.
 */
using System.Threading.Tasks;

namespace AlveLia.Core.Services
{
    /// <summary>
    /// USB(AOA)通信
    /// </summary>
    public interface IUsbService
    {
        bool IsConnected();
        bool Connect();
        void Disconnect();
        Task<bool> SendPacketAsync(string xmlPacket);
        void SendPacket(string xmlPacket);
        Task<bool> SendDataAsync(string path);
        Task<bool> SendDataAsync(byte[] bytes);
        bool SendData(byte[] bytes);
        byte[] ReceivePacket();
        Task<byte[]> ReceiveDataAsync(int dataSize);
        int ReceiveData(int dataSize, out byte[] bytes);
    }
}
