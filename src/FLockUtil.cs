using System.Text;
using System.Runtime.InteropServices;

//门锁DLL接口包装类
namespace Demo
{
    /// <summary>
    /// Static P/Invoke wrappers over FLock.dll. Every import uses StdCall and ANSI strings, and
    /// string inputs are marshalled as AnsiBStr, so the native side must accept that form. Output
    /// StringBuilders are filled by the DLL, which is given no buffer length, so callers must set a
    /// capacity large enough for the longest value before each call.
    /// </summary>
    class FLockUtil
    {
        /// <summary>
        /// These constants match the codes of the card calls only, and the same number can mean
        /// different things depending on which import returned it. Reader_Alarm uses 8 for a read
        /// error and 9 for an invalid command. Send_Key and Delete_Key use 1 to 4 and negative
        /// values with meanings of their own. Always interpret a code against the call that
        /// returned it.
        /// </summary>
        public const int PORT_ERROR = 1;			//端口
        public const int NO_CARD_ERROR = 2;			//无卡
        public const int CARD_MODEL_ERROR = 3;		//卡型错
        public const int READ_CARD_ERROR = 4;		//读卡错
        /// <summary>
        /// Read_Card, Write_Card and the block calls return 5 for a password hash check failure.
        /// Disabled_Card and Write_PowerSwitch return 5 for a write failure, so this name fits only
        /// the first group.
        /// </summary>
        public const int HOTEL_PWD_ERROR = 5;		//酒店密码错
        /// <summary>
        /// Among the described codes, only Write_Block returns 6 for a write failure. Other writing
        /// calls report a write failure as 5.
        /// </summary>
        public const int WRITE_CARD_ERROR = 6;		//写卡错
        /// <summary>
        /// Read_Block and Write_Block return 7 for a sector error, not for a non-guest card.
        /// </summary>
        public const int NOT_GUEST_CARD = 7;		//不是客卡
        /// <summary>
        /// Every import listed here, including Send_Key and Delete_Key, documents 0 as success, so
        /// this constant is the only code whose meaning is the same across all calls.
        /// </summary>
        public const int NO_ERROR = 0;				//无错
        public const int UNKOWN_ERROR = 255;		//未知错误

        //读客卡
        //Port 为输入参数，串口号，若为 USB 读卡器时，该参数无效
        //ReaderType 为输入参数，读卡器类型，1 为串口读卡器，2 为 USB 读卡器
        //SectorNo 为输入参数，扇区号
        //HotelPwd 为输入参数，酒店密钥
        //CardNo 为输出参数，返回卡号
        //GuestIdx 为输出参数，客人状态，0 为入住，1 为退房
        //IsMoreLock 为输出参数，0 为普通锁，1 为智能锁
        //CanOpenDoubleLock 为输出参数， 0 为不是双锁卡，1 为设置双锁卡
        //Dt 为输出参数，客卡有效期
        //DoorID 为输出参数，门锁卡的房间号
        //DoorID1 为输出参数，智能锁的功能 1
        //DoorID2 为输出参数，智能锁的功能 2
        //SuitDoor 为输出参数，可开房间
        //BeginTime 为输出参数，卡生效时间
        //EndTime 为输出参数，卡失效期
        //返回值，0，成功；1，端口错误；2，没检测到卡；3，卡型不匹配；4，读卡错误；5，密码散列校验错误
        [DllImport("FLock.dll", EntryPoint = "Read_Card", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Read_Card(int Port, int ReaderType, int SectorNo, [MarshalAs(UnmanagedType.AnsiBStr)]string HotelPwd,
                                            ref int CardNo, ref int GuestIdx, ref int IsMoreLock, ref int CanOpenDoubleLock,
                                            StringBuilder Dt, StringBuilder DoorID, StringBuilder DoorID1, StringBuilder DoorID2,
                                            StringBuilder SuitDoor, StringBuilder BeginTime, StringBuilder EndTime);

        //写客卡
        //Port 为输入参数，串口号，若为 USB 读卡器时，该参数无效
        //ReaderType 为输入参数，读卡器类型，1 为串口读卡器，2 为 USB 读卡器
        //SectorNo 为输入参数，扇区号
        //HotelPwd 为输入参数，客卡密钥
        //CardNo 为输入参数，客卡卡号
        //GuestIdx 为输入参数，客人状态，0 = 入住,1 = 退房
        //IsMoreLock 为输入参数，1 = 智能锁, 0 = 普通锁
        //CanOpenDoubleLock 为输入参数， 1,设置双锁卡，0,不是双锁卡
        //Dt 为输入参数，客卡有效期
        //DoorID 为输入参数，门锁卡的房间号
        //DoorID1 为输入参数，智能锁的功能 1
        //DoorID2 为输入参数，智能锁的功能 2
        //SuitDoor 为输入参数，可开房间
        //BeginTime 为输入参数，卡生效时间
        //EndTime 为输入参数，客卡失效期
        //返回值，0，成功；1，端口错误；2，没检测到卡；3，卡型不匹配；4，读卡错误；5，密码散列校验错误
        [DllImport("FLock.dll", EntryPoint = "Write_Card", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Write_Card(int Port, int ReaderType, int SectorNo, [MarshalAs(UnmanagedType.AnsiBStr)] string HotelPwd,
                                            int CardNo, int GuestIdx, int IsMoreLock, int CanOpenDoubleLock,
                                            [MarshalAs(UnmanagedType.AnsiBStr)] string Dt, [MarshalAs(UnmanagedType.AnsiBStr)] string DoorID,
                                            [MarshalAs(UnmanagedType.AnsiBStr)] string DoorID1, [MarshalAs(UnmanagedType.AnsiBStr)] string DoorID2,
                                            [MarshalAs(UnmanagedType.AnsiBStr)] string SuitDoor, [MarshalAs(UnmanagedType.AnsiBStr)] string BeginTime,
                                            [MarshalAs(UnmanagedType.AnsiBStr)] string EndTime);

        //销磁客卡
        //Port 为输入参数，串口号，若为 USB 读卡器时，该参数无效
        //ReaderType 为输入参数，读卡器类型，1 为串口读卡器，2 为 USB 读卡器
        //SectorNo 为输入参数，扇区号
        //HotelPwd 为输入参数，酒店密钥
        //返回值，0,成功；1,端口错误；2,没检测到卡；3,卡型错误；4,读卡错误；5,写卡错误
        [DllImport("FLock.dll", EntryPoint = "Disabled_Card", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Disabled_Card(int Port, int ReaderType, int SectorNo, [MarshalAs(UnmanagedType.AnsiBStr)]string HotelPwd);

        //读卡器报警
        //Port 为输入参数，串口号，若为 USB 读卡器时，该参数无效
        //ReaderType 为输入参数，读卡器类型，1 = 串口读卡器，2 = USB 读卡器
        //AlarmCount 为输入参数，报警次数
        //返回值，0,成功；1,端口错误；8,读卡错误；9,无效命令
        [DllImport("FLock.dll", EntryPoint = "Reader_Alarm", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Reader_Alarm(int Port, int ReaderType, int AlarmCount);

        //写房间开关卡
        //Port 为输入参数，串口号，若为 USB 读卡器时，该参数无效
        //ReaderType 为输入参数，读卡器类型，1 = 串口读卡器，2 = USB 读卡器
        //SectorNo 为输入参数，扇区号
        //PowerSwitchPwd 为输入参数，房间开关卡密码
        //DoorID 为输入参数，房间号
        //EndTime 为输入参数，结束时间
        //返回值，0,成功；1,端口错误；2,没检测到卡；3,卡型错误；4,读卡错误；5,写卡错误
        [DllImport("FLock.dll", EntryPoint = "Write_PowerSwitch", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Write_PowerSwitch(int Port, int ReaderType, int SectorNo, [MarshalAs(UnmanagedType.AnsiBStr)]string PowerSwitchPwd,
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string DoorID, [MarshalAs(UnmanagedType.AnsiBStr)]string EndTime);

        //读房间开关卡
        //Port 为输入参数，串口号，若为 USB 读卡器时，该参数无效
        //ReaderType 为输入参数，读卡器类型，1 = 串口读卡器，2 = USB 读卡器
        //PowerSwitchPwd 为输入参数，房间开关卡密码
        //DoorID 为输出参数，房间号
        //EndTime 为输出参数，结束时间
        //返回值，0,成功；1,端口错误；2,没检测到卡；3,卡型错误；4,读卡错误
        [DllImport("FLock.dll", EntryPoint = "Read_PowerSwitch", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Read_PowerSwitch(int Port, int ReaderType, int SectorNo, [MarshalAs(UnmanagedType.AnsiBStr)]string PowerSwitchPwd,
                                        StringBuilder DoorID, StringBuilder EndTime);

        //读酒店管理卡指定块
        //Port 为输入参数，串口号，若为 USB 读卡器时，该参数无效
        //ReaderType 为输入参数，读卡器类型，1 = 串口读卡器，2 = USB 读卡器
        //SectorNo 为输入参数，扇区号
        //BlockNo 为输入参数，块号
        //PowerSwitchPwd 为输入参数，房间开关卡密码
        //Data 为输出参数，读回的数据
        //返回值，0,成功；1,端口错误；2,没检测到卡；3,卡型不匹配；4,读卡错误；5,密码散列校验错误；7,扇区错；8,号块错误
        [DllImport("FLock.dll", EntryPoint = "Read_Block", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Read_Block(int Port, int ReaderType, int SectorNo, int BlockNo, [MarshalAs(UnmanagedType.AnsiBStr)]string PowerSwitchPwd,
                                        StringBuilder Data);

        //写酒店管理卡指定块
        //Port 为输入参数，串口号，若为 USB 读卡器时，该参数无效
        //ReaderType 为输入参数，读卡器类型，1 = 串口读卡器，2 = USB 读卡器
        //SectorNo 为输入参数，扇区号
        //BlockNo 为输入参数，块号
        //PowerSwitchPwd 为输入参数，房间开关卡密码
        //Data 为输入参数，需要写的数据
        //返回值，0,成功；1,端口错误；2,没检测到卡；3,卡型不匹配；4,读卡错误；5,密码散列校验错误；6,写卡错误；7,扇区错；8,号块错误
        [DllImport("FLock.dll", EntryPoint = "Write_Block", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Write_Block(int Port, int ReaderType, int SectorNo, int BlockNo, [MarshalAs(UnmanagedType.AnsiBStr)]string PowerSwitchPwd,
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string Data);

        //读卡号
        //Port 为输入参数，串口号，若为 USB 读卡器时，该参数无效
        //ReaderType 为输入参数，读卡器类型，1 = 串口读卡器，2 = USB 读卡器
        //Snr 为输出参数，返回卡号
        //返回值，0,成功；1,端口错误；2,没检测到卡；4,读卡错误
        [DllImport("FLock.dll", EntryPoint = "Read_Snr", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Read_Snr(int Port, int ReaderType, StringBuilder Snr);

        //当前流水号
        [DllImport("FLock.dll", EntryPoint = "SerialNo_FromNow", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int SerialNo_FromNow();

        //发送电子钥匙
        //AUserName 为输入参数，酒店用户名
        //APassword 为输入参数，酒店密码
        //ABleId 为输入参数，酒店固定 ID
        //ARecUserName 为输入参数，钥匙使用者账户,手机号
        //AKeyName 为输入参数，钥匙名称
        //AStartDate 为输入参数，生效时间 200711161522
        //AEndDate 为输入参数，失效时间 200711161522
        //AKeyId 为输出参数，返回电子钥匙编号
        //返回值，0,成功。1,该钥匙名称已存在；2,该钥匙时间段有冲突；3,该账户使用钥匙已达上线，不允许发送；4,失效时间小于生效时间；-1,用户名或密码错误；-44,无法发送钥匙，请联系管理员
        [DllImport("FLock.dll", EntryPoint = "Send_Key", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Send_Key(
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string AUserName,
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string APassword,
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string ABleId,//3个参数加固定值
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string ARecUserName,
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string AKeyName,
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string AStartDate,//格式:200711161522年月日时分
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string AEndDate,//格式:200711161522年月日时分
                                        out int AKeyId);

        //删除电子钥匙
        //AUserName 为输入参数，用户名
        //APassword 为输入参数，密码
        //AKeyId 为输入参数，电子钥匙编号
        //返回值，0,成功；-1,用户名或密码错误；-44,电子钥匙编号不存在
        [DllImport("FLock.dll", EntryPoint = "Delete_Key", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Delete_Key(
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string AUserName,
                                        [MarshalAs(UnmanagedType.AnsiBStr)]string APassword,
                                        int AKeyId);
    }
}
