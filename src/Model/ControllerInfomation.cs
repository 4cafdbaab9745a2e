using System;
using System.Net;

namespace Keyence.LJNavigator.Model
{
    /// <summary>
    /// LJナビで設定されたコントローラ情報
    /// </summary>
    [Serializable]
    public class ControllerInfomation
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ControllerInfomation()
        {
            _noSettingAddress = new IPAddress(0);
            MAC = string.Empty;
            Name = string.Empty;
            // Each address is rebuilt from bytes, so IP, Subnet and Gateway are separate objects
            // from the marker and from each other.
            IP = new IPAddress(_noSettingAddress.GetAddressBytes());
            Subnet = new IPAddress(_noSettingAddress.GetAddressBytes());
            Gateway = new IPAddress(_noSettingAddress.GetAddressBytes());
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// MACアドレス
        /// </summary>
        public string MAC
        {
            get;
            set;
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// IP アドレス
        /// </summary>
        public IPAddress IP
        {
            get;
            set;
        }

        /// <summary>
        /// サブネットマスク
        /// </summary>
        public IPAddress Subnet
        {
            get;
            set;
        }

        /// <summary>
        /// デフォルトゲートウェイ
        /// </summary>
        public IPAddress Gateway
        {
            get;
            set;
        }

        /// <summary>
        /// IPの設定値が空かどうか
        /// </summary>
        public bool IsEmptyIP
        {
            get { return IP.Equals(_noSettingAddress); }
        }

        #endregion
        #region パブリックメソッド

        /// <summary>
        /// ディープコピーを作成
        /// </summary>
        /// <returns>コントローラ情報</returns>
        public ControllerInfomation Copy()
        {
            // The strings can be shared because strings are immutable. The addresses are rebuilt
            // from their bytes, so the copy owns separate IPAddress objects.
            return new ControllerInfomation
            {
                MAC = MAC,
                Name = Name,
                IP = new IPAddress(IP.GetAddressBytes()),
                Subnet = new IPAddress(Subnet.GetAddressBytes()),
                Gateway = new IPAddress(Gateway.GetAddressBytes())
            };
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// 文字列からIPアドレスへの変換
        /// </summary>
        /// <param name="ipText">IPアドレス文字列</param>
        /// <returns>IPアドレス</returns>
        static IPAddress ConvertAddressFromText(string ipText)
        {
            // パラメータを変換IPアドレスインスタンスを生成
            IPAddress ip;
            if (!IPAddress.TryParse(ipText, out ip))
            {
                ip = new IPAddress(0);
            }
            return ip;
        }

        #endregion

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private readonly IPAddress _noSettingAddress;
    }
}
